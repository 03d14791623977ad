/*
 * Asynchronous persistence of SaveState: loading and writing report back through callbacks, and
 * initialization can be observed.
 */
using System;
using Beldaria.Utility;

namespace ProjectSwing.Platforms
{
    using Beldaria.Web.Observables;
    public interface ISaveStorage
    {
        void LoadSave(Action<SaveState> responseCallback);
        void WriteSave(SaveState save, Action<bool> onFinished);
        IObservable<bool> initializedObservable { get; }
    }
}
