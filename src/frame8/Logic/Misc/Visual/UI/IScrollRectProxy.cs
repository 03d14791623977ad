/*
 * Wraps a scroll rect to get and set its normalized position, read its content size and report
 * position changes.
 */
using System;

namespace frame8.Logic.Misc.Visual.UI
{
    public interface IScrollRectProxy
    {
        event Action<float> ScrollPositionChanged;

        void SetNormalizedPosition(float normalizedPosition);
        float GetNormalizedPosition();
        float GetContentSize();
    }
}
