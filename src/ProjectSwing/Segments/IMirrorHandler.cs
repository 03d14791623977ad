/*
 * Contract for segment objects that respond to a MirrorOnY request.
 */
namespace ProjectSwing.Segments
{
    public interface IMirrorHandler
    {
        void MirrorOnY();
    }
}
