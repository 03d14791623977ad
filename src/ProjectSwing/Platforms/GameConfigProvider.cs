/*
 * Chooses among the configured config providers by list order, with the earliest index winning,
 * and publishes the chosen provider's config. It subscribes to every provider's initialized
 * observable. On each change it takes the first initialized provider in the list and switches to
 * it only if it ranks above the current one, so it never falls back to a later provider.
 */
using System;
using System.Linq;
using Beldaria.Logging;
using Beldaria.Utility;

namespace ProjectSwing.Platforms
{
    using Beldaria.Web.Observables;
    public class GameConfigProvider : IGameConfigProvider
    {
        private readonly Observable<bool> _initialized = new Observable<bool>(false);
        private readonly Observable<GameConfigModel> _config = new Observable<GameConfigModel>(null);
        
        private IGameConfigProvider _bestProviderSoFar;

        public GameConfigProvider()
        {
            foreach (IGameConfigProvider gameConfigProvider in D.config.gameConfigProviders)
            {
                gameConfigProvider.initializedObservable.Subscribe(b => OnDatabaseInitializedUpdated());
            }
        }

        public IObservable<bool> initializedObservable => _initialized;

        public IObservable<GameConfigModel> configObservable => _config;

        private void OnDatabaseInitializedUpdated()
        {
            IGameConfigProvider newDatabase = D.config.gameConfigProviders.FirstOrDefault(db => db.initializedObservable.value);

            if (newDatabase == null || !IsBetterDatabase(newDatabase))
            {
                return;
            }

            IGameConfigProvider previousProvider = _bestProviderSoFar;
            _bestProviderSoFar = newDatabase;

            if (newDatabase != previousProvider)
            {
                newDatabase.GetConfig(config =>
                {
                    // A late reply from a provider that has since been replaced keeps the current
                    // config, and a null config never overwrites one already held. Example: with
                    // providers [A, B], B initializes first and is chosen; when A initializes,
                    // index 0 < 1, so A takes over.
                    _config.value = _bestProviderSoFar == newDatabase && config != null ? config : _config.value;
                    _initialized.value = _config.value != null;
                    if (_bestProviderSoFar == newDatabase)
                    {
                        // Only a provider that is still selected when its reply arrives is passed
                        // to SavePersistentDatabase.
                        LocalGameConfigProvider.SavePersistentDatabase(newDatabase);
                        Log.Info("Now using Game Config Provider: " + _bestProviderSoFar);
                    }
                });
            }
        }

        private bool IsBetterDatabase(IGameConfigProvider newProvider)
        {
            if (_bestProviderSoFar == null)
            {
                return true;
            }
            return D.config.gameConfigProviders.IndexOf(newProvider) < D.config.gameConfigProviders.IndexOf(_bestProviderSoFar);
        }

        public void GetConfig(Action<GameConfigModel> callback)
        {
            callback.SafeInvoke(_config.value);
        }
    }
}
