/*
 * A debug hook: on each delayed update, when the KillPlayerWhenDPressed debug setting is on and D
 * goes down this frame, the scene's PlayerMain loses a life with the PressD death source.
 */
using JetBrains.Annotations;
using Beldaria.DebugTools;
using ProjectSwing.Initialization;
using ProjectSwing.Player;
using UnityEngine;

public class KillPlayerWhenDPressed : DependentMonoBehaviour
{
    protected override void DelayedUpdate()
    {
        if (
            DebugSettings.IsEnabled(DebugSetting.KillPlayerWhenDPressed) &&
            Input.GetKeyDown(KeyCode.D)
        )
        {
            var player = Object.FindObjectOfType<PlayerMain>();
            player.LoseLife(DeathSource.PressD);
        }
    }
}
