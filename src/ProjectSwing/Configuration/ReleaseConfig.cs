/*
 * Release configuration, which is also the fallback SelectedConfig returns when its file is
 * missing or unreadable: it lists the Firebase provider and then the local provider, and returns
 * FirebaseSettings that name the release google-services file.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ProjectSwing.Platforms;
using ProjectSwing.Platforms.Firebase;

namespace ProjectSwing.Configuration
{
    public class ReleaseConfig : BaseConfig
    {
        /// <summary>
        /// The read-only view below exposes the providers in this order, Firebase first and local
        /// second.
        /// </summary>
        private readonly List<IGameConfigProvider> _gameConfigProviders = new List<IGameConfigProvider>
        {
            new FirebaseGameConfigProvider(),
            new LocalGameConfigProvider(),
        };

        public override ReadOnlyCollection<IGameConfigProvider> gameConfigProviders =>
            _gameConfigProviders.AsReadOnly();

        /// <summary>
        /// A new FirebaseSettings is built on each access, as in DevelopmentConfig, and only the
        /// file names and database address differ.
        /// </summary>
        public override FirebaseSettings firebaseSettings =>
            new FirebaseSettings
            {
                databaseURL = "https://<release-project-id>.firebaseio.com/",

                p12FileName = "<release-service-account-key>.p12",
                p12Password = "<p12-password>",
                serviceAccountEmail = "<service-account>@<release-project-id>.iam.gserviceaccount.com",

                authUserId = "editoruser",

                googleServicesFileName = "google-services-release.json",
            };
    }
}
