/*
 * Interface with a pair of calls to highlight and unhighlight its implementer.
 */
namespace ProjectSwing
{
    public interface IHighlightListener
    {
        void Highlight();
        void UnHighlight();
    }
}
