/*
 * Keeps this object active only while LocalSettings.completedTutorial is true, checking once at
 * start and again whenever that setting changes.
 */
using ProjectSwing.Initialization;
using ProjectSwing.Settings;
using UnityEngine;

namespace ProjectSwing.Tutorial
{
    public class HideIfNotCompletedTutorial : DependentMonoBehaviour
    {
        protected override void DelayedAwake()
        {
            // Subscribing here rather than on enable keeps the handler attached while the object
            // is inactive, so it can switch the object back on.
            LocalSettings.completedTutorialChanged += UpdateActiveState;
        }

        protected override void DelayedStart()
        {
            UpdateActiveState();
        }
        
        protected override void OnDestroyedAfterAwake()
        {
            LocalSettings.completedTutorialChanged -= UpdateActiveState;
        }

        private void UpdateActiveState()
        {
            gameObject.SetActive(LocalSettings.completedTutorial);
        }
    }
}
