using System.Collections;

namespace ProjectSwing.UI.Transitions
{
    /// <summary>
    /// Provides function for moving an input in and out
    /// </summary>
    public interface ITweenController
    {
        /// <summary>
        /// Lets the object move in
        /// </summary>
        IEnumerator MoveIn();
        /// <summary>
        /// Lets the object move out
        /// </summary>
        IEnumerator MoveOut();
        /// <summary>
        /// Moves the object to the in position instantly
        /// </summary>
        void MoveInInstantly();
        /// <summary>
        /// Moves the object to the out position instantly
        /// </summary>
        void MoveOutInstantly();
    }
}
