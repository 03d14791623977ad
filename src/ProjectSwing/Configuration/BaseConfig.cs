/*
 * Base for configuration classes. It gives each one a name derived from its concrete class name
 * and requires subclasses to supply game config providers and Firebase settings.
 */
using Beldaria.Utility;
using System.Collections.ObjectModel;

namespace ProjectSwing.Configuration
{
    public abstract class BaseConfig
    {
        public string name
        {
            // For example, a subclass named AndroidConfig reports the name "Android".
            get { return GetType().Name.RemoveSuffix("Config"); }
        }

        public string privacyPolicyUrl
        {
            get { return "http://developer.example/spaceloops/privacy"; }
        }

        public abstract ReadOnlyCollection<Platforms.IGameConfigProvider> gameConfigProviders { get; }
        public abstract FirebaseSettings firebaseSettings { get; }
    }
}
