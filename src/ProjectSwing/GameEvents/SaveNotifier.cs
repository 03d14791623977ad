/*
 * Shows a synced-with-cloud notification for a cloud save only when that save arrives within 8
 * seconds of a NotifyOnNextCloudSave call. The subscription to cloud saves is made in a callback
 * passed to D.InvokeWhenInitialized rather than directly in the constructor.
 */
using ProjectSwing.InGameNotifications;
using UnityEngine;

namespace ProjectSwing.GameEvents
{
    public class SaveNotifier
    {
        #region constants

        private const float CHECK_CLOUD_AFTER_LOGIN_DURATION = 8f;
        #endregion


        #region fields

        private readonly Notification _cloudNotification;

        private bool  _notifyOnNextCloudSave;
        private float _startedCheckingCloudTime;
        #endregion


        #region constructor

        public SaveNotifier(Texture cloudIcon, Texture localIcon)
        {
            _cloudNotification = new Notification
            {
                mainText = "Synced with cloud",
                image = cloudIcon,
            };

            D.InvokeWhenInitialized(
                () => { D.saveStateManager.savedDataInCloud += OnSavedDataInCloud; }
            );
        }
        #endregion


        #region public

        public void NotifyOnNextCloudSave()
        {
            _notifyOnNextCloudSave = true;
            // Unscaled time keeps the window running while Time.timeScale is 0, as
            // GameStateManager sets it at startup.
            _startedCheckingCloudTime = Time.unscaledTime;
        }
        #endregion


        #region event handlers

        private void OnSavedDataInCloud()
        {
            // Called at time 10, a save at 17 shows the notification and one at 19 does not.
            if (_notifyOnNextCloudSave && Time.unscaledTime < _startedCheckingCloudTime + CHECK_CLOUD_AFTER_LOGIN_DURATION)
            {
                D.notificationBar.ShowNotification(_cloudNotification);
            }
            
            // Cleared on every cloud save, so a late save ends the wait without a notification.
            _notifyOnNextCloudSave = false;
        }
        #endregion
    }
}
