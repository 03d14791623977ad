using UnityEngine;

namespace Beldaria.Logging
{
    // The log channels; logConfig.json switches each on or off by name.
    public enum Tag
    {
        Info,
        Debug,
        Error,
        Warning,
        Only
    }

    // A struct, so options for a tag without an entry still come out as a value.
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
