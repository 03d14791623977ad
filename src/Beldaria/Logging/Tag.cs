using UnityEngine;

namespace Beldaria.Logging
{
    /// <summary>The log channels; logConfig.json switches each on or off by name.</summary>
    public enum Tag
    {
        Info,
        Debug,
        Error,
        Warning,
        Only
    }

    /// <summary>A struct, so options for a tag without an entry still come out as a value.</summary>
    public struct TagOptions
    {
        public enum Severity
        {
            Info,
            Warning,
            Error
        }

        public Color color;
        public Severity severity;
        public bool enabled;
    }
}
