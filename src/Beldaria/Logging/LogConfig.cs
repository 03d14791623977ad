using System.Collections.Generic;
using Beldaria.Logging;
using Beldaria.Utility;
using Newtonsoft.Json;
using UnityEngine;

namespace Beldaria.Logging
{
    /// <summary>
    /// Colors and severities are fixed per tag in code; only the enabled flags come from config. A
    /// tag with no enabled entry counts as enabled.
    /// </summary>
    public class LogConfig
    {
        private readonly Dictionary<Tag, TagOptions> _tagToOptions;  // Pairs up Tag to the corresponding TagOptions (which define coloring and severity level called by Unity)
        private readonly Dictionary<Tag, bool> _tagToEnabled;        // Pairs up Tag to a bool that specifies whether logging for the constructed Tag is enabled or disabled
        
        /// <summary>
        /// Constructor creates a new LogConfig called with no arguments, the default initialized by this constructor is 
        /// the basic coloring and level of severity for each Tag
        /// </summary>
        public LogConfig()
        {
            // Both constructors build the same options table, so a change to one must be made in
            // the other as well.
            _tagToOptions = new Dictionary<Tag, TagOptions>
            {
                {
                    Tag.Info, new TagOptions
                    {
                        color = GetColor(Tag.Info),
                        severity = TagOptions.Severity.Info,
                    }
                },
                {
                    Tag.Debug, new TagOptions
                    {
                        color = GetColor(Tag.Debug),
                        severity = TagOptions.Severity.Info,
                    }
                },
                {
                    Tag.Error, new TagOptions
                    {
                        color = GetColor(Tag.Error),
                        severity = TagOptions.Severity.Error,
                    }
                },
                {
                    Tag.Warning, new TagOptions
                    {
                        color = GetColor(Tag.Warning),
                        severity = TagOptions.Severity.Warning,
                    }
                },
                {
                    Tag.Only, new TagOptions
                    {
                        color = GetColor(Tag.Only),
                        severity = TagOptions.Severity.Info,
                    }
                },
            };
            // An empty enabled map means every tag reports enabled until SetEnabled is called.
            _tagToEnabled = new Dictionary<Tag, bool>();
        }

        /// <summary>
        /// The constructor, when called with the contents of a log config file, will create a new LogConfig with the
        /// enabled settings specified in that file.
        /// </summary>
        public LogConfig(string json)
        {
            _tagToOptions = new Dictionary<Tag, TagOptions>
            {
                {
                    Tag.Info, new TagOptions
                    {
                        color = GetColor(Tag.Info),
                        severity = TagOptions.Severity.Info,
                    }
                },
                {
                    Tag.Debug, new TagOptions
                    {
                        color = GetColor(Tag.Debug),
                        severity = TagOptions.Severity.Info,
                    }
                },
                {
                    Tag.Error, new TagOptions
                    {
                        color = GetColor(Tag.Error),
                        severity = TagOptions.Severity.Error,
                    }
                },
                {
                    Tag.Warning, new TagOptions
                    {
                        color = GetColor(Tag.Warning),
                        severity = TagOptions.Severity.Warning,
                    }
                },
                {
                    Tag.Only, new TagOptions
                    {
                        color = GetColor(Tag.Only),
                        severity = TagOptions.Severity.Info,
                    }
                },
            };
            // The file holds only Tag-to-bool pairs. Tags it leaves out stay enabled, and colors
            // and severities still come from the table above.
            _tagToEnabled = json.FromJson<Dictionary<Tag, bool>>();
        }

        /// <summary>
        /// GetColor(Tag) takes a parameter of a tag and returns the corresponding predefined color for it's value.
        /// </summary>
        private static Color GetColor(Tag tag)
        {
            switch (tag)
            {
                case Tag.Info:
                    return Color.blue;
                case Tag.Debug:
                    return new Color(0, 0.4f, 0.05f);
                case Tag.Error:
                    return Color.red;
                case Tag.Warning:
                    return new Color(0.9f, 1f, 0f);
                // Only shares the red of Error but keeps Info severity, so it differs from Error
                // in severity, not color.
                case Tag.Only:
                    return Color.red;
            }
            // Any tag not listed here falls back to black.
            return Color.black;
        }

        /// <summary>
        ///  Converts all the key value pairs of _tagToEnabled to a JSON format with JsonConvert.SerializeObject((object)_tagToEnabled).
        /// </summary>
        public string ToJson()
        {
            // Only the enabled flags are written, so passing this output to LogConfig(string)
            // restores them while colors and severities come from code.
            return JsonConvert.SerializeObject(_tagToEnabled);
        }

        /// <summary>
        /// SetEnabled(Tag, bool), allows you to directly set a Tag to enabled or not by parsing a Tag and a Bool into the function
        /// </summary>
        public void SetEnabled(Tag tag, bool enabled)
        {
            _tagToEnabled.AddOrReplace(tag, enabled);
        }

        /// <summary>
        /// GetOptions(Tag), gets options by parsing in the Tag and returning the apporpriate TagOptions (color & severity). It it exists
        /// </summary>
        public TagOptions GetOptions(Tag tag)
        {
            var tagOptions = _tagToOptions.GetIfExists(tag);
            // The enabled flag is filled in on every call, so the stored options never decide it.
            if (_tagToEnabled.ContainsKey(tag))
            {
                tagOptions.enabled = _tagToEnabled[tag];
            }
            else
            {
                // Logging is opt-out: a missing entry means enabled.
                tagOptions.enabled = true;
            }
            return tagOptions;
        }
    }
}
