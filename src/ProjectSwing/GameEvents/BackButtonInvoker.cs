/*
 * Raises the game's back-button event on the update when Escape is pressed down; Unity reports the
 * Android back button as Escape.
 */
using ProjectSwing.Initialization;
using UnityEngine;

namespace ProjectSwing.GameEvents
{
    public class BackButtonInvoker : DependentMonoBehaviour
    {
        protected override void DelayedUpdate()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                D.gameEvents.InvokePressedBackButton();
            }
        }
    }
}
