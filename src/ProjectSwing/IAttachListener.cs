namespace ProjectSwing
{
    // Told by PlayerMain when the rope attaches to a point and when it lets go.
    public interface IAttachListener
    {
        void Attached();
        void Detached();
    }
}
