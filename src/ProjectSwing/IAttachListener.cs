namespace ProjectSwing
{
    /// <summary>
    /// Told by PlayerMain when the rope attaches to a point and when it lets go.
    /// </summary>
    public interface IAttachListener
    {
        void Attached();
        void Detached();
    }
}
