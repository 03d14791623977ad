/*
 * Once D.firebaseWrapper reports itself initialized, writes the config of D.gameConfigProvider
 * into the bundled fallback file; a false report does nothing.
 */
using Beldaria.Logging;
using ProjectSwing;
using ProjectSwing.Initialization;
using ProjectSwing.Platforms;
using UnityEngine;

public class UpdateFallbackGameConfig : DependentMonoBehaviour
{
    protected override void DelayedAwake()
    {
        D.firebaseWrapper.initializedObservable.Subscribe(UpdateFallback);
    }

    private void UpdateFallback(bool initialized)
    {
        if (!initialized)
        {
            return;
        }

        LocalGameConfigProvider.UpdateFallback(D.gameConfigProvider);
    }
}
