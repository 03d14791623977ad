/*
 * Contract for a configuration source whose initialization can be observed and which delivers
 * GameConfigModel through a callback.
 */
using System;
using Beldaria.Utility;

namespace ProjectSwing.Platforms
{
    using Beldaria.Web.Observables;
    public interface IGameConfigProvider
    {
        IObservable<bool> initializedObservable { get; }
        void GetConfig(Action<GameConfigModel> callback);
    }
}
