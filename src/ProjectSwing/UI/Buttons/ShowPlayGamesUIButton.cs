/*
 * A button that opens either the Google Play Games leaderboard or the achievements screen, as
 * chosen by the serialized _type. If the player isn't logged in to Google, it starts a login and,
 * on success, calls ShowUI again to show the screen. A failed login does nothing.
 */
using GooglePlayGames;
using ProjectSwing.Initialization;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.UI.Buttons
{
    public class ShowPlayGamesUIButton : DependentMonoBehaviour
    {
        private enum Type
        {
            Leaderboard,
            Achievements
        }

        [SerializeField] private Type _type;

        protected override void DelayedAwake()
        {
            GetComponent<Button>().onClick.AddListener(ShowUI);
        }

        private void ShowUI()
        {
            if (D.googleLoginService.IsLoggedIn())
            {
                if (_type == Type.Leaderboard)
                {
                    PlayGamesPlatform.Instance.ShowLeaderboardUI("LEADERBOARD_ID_PLACEHOLDER");
                }
                else if (_type == Type.Achievements)
                {
                    PlayGamesPlatform.Instance.ShowAchievementsUI();
                }
            }
            else
            {
                D.googleLoginService.Login(success =>
                {
                    if (success)
                    {
                        ShowUI();
                    }
                });
            }
        }
    }
}
