/*
 * A save storage that keeps nothing: it reports itself initialized from the start, answers every
 * load with a null save and every write with false, and invokes each callback synchronously.
 */
using System;
using Beldaria.Utility;

namespace ProjectSwing.Platforms
{
    using Beldaria.Web.Observables;
    public class EditorSaveStorage : ISaveStorage
    {
        public EditorSaveStorage()
        {
            initializedObservable = new Observable<bool>(true);
        }

        public IObservable<bool> initializedObservable { get; private set; }

        public void LoadSave(Action<SaveState> responseCallback)
        {
            SaveState save = null;
            responseCallback.SafeInvoke(save);
        }

        public void WriteSave(SaveState save, Action<bool> onFinished)
        {
            onFinished.SafeInvoke(false);
        }
    }
}
