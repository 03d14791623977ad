/*
 * Development configuration: supplies the debug game-config provider as its only provider, and
 * FirebaseSettings that name the test service files, including the test google-services file.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ProjectSwing.Platforms;
using ProjectSwing.Platforms.Firebase;

namespace ProjectSwing.Configuration
{
    public class DevelopmentConfig : BaseConfig
    {
        private readonly List<IGameConfigProvider> _gameConfigProviders = new List<IGameConfigProvider>
        {
            new DebugGameConfigProvider(),
        };

        /// <summary>
        /// Exposes a read-only view over the private list, so callers cannot add or remove
        /// providers.
        /// </summary>
        public override ReadOnlyCollection<IGameConfigProvider> gameConfigProviders =>
            _gameConfigProviders.AsReadOnly();

        /// <summary>
        /// Expression-bodied, so each read builds a new FirebaseSettings object, and changes made
        /// to one returned instance do not carry over to the next read.
        /// </summary>
        public override FirebaseSettings firebaseSettings =>
            new FirebaseSettings
            {
                databaseURL = "https://<test-project-id>.firebaseio.com/",

                p12FileName = "<test-service-account-key>.p12",
                p12Password = "<p12-password>",
                serviceAccountEmail = "<service-account>@<test-project-id>.iam.gserviceaccount.com",

                authUserId = "editoruser",

                googleServicesFileName = "google-services-test.json",
            };
    }
}
