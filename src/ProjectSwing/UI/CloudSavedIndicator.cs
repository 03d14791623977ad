/*
 * A notice that slides in when the player loses all lives, but only if timeSinceLastCloudSave is
 * below 10. It waits one second, slides in from one width to the left, fades away the graphic
 * covering its checkmark, holds for two seconds, slides back out and then deactivates itself.
 */
using System.Collections;
using Beldaria.Tweening;
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using UnityEngine;
using UnityEngine.UI;
using static Beldaria.Utility.Easing;

namespace ProjectSwing.UI
{
    public class CloudSavedIndicator : UIModule
    {
        [SerializeField] private Graphic _checkmarkObscurer;

        private AnchoredPosTween _positionTween;

        protected override void OnInitModule()
        {
            D.gameEvents.playerLostAllLives += Show;
        }

        protected override void OnDestroyModule()
        {
            D.gameEvents.playerLostAllLives -= Show;
        }

        private void Show()
        {
            if (D.saveStateManager.timeSinceLastCloudSave < 10f)
            {
                // Activated first, because Unity can't start a coroutine on an inactive object.
                gameObject.SetActive(true);
                StartCoroutine(ShowCoroutine());
            }
        }

        private IEnumerator ShowCoroutine()
        {
            RectTransform rectTransform = GetComponent<RectTransform>();

            BaseTween<Graphic, float> checkmarkTween = new GraphicAlphaTween()
                .WithTarget(_checkmarkObscurer)
                .From(1f)
                .To(0f)
                .InDuration(0.5f)
                .WithEasing(EaseOutSine);

            // Snapping both tweens before the wait hides the checkmark and parks the panel at the
            // left start.
            checkmarkTween.SnapToStart();

            BaseTween<RectTransform, Vector2> posTween = new AnchoredPosTween()
                .WithTarget(rectTransform)
                .From(rectTransform.anchoredPosition + Vector2.left * rectTransform.sizeDelta.x)
                .To(rectTransform.anchoredPosition)
                .InDuration(0.4f)
                .WithEasing(EaseOutBack);

            posTween.SnapToStart();
            
            yield return new WaitForSeconds(1f);
            
            yield return posTween.Run(this);
            
            checkmarkTween.Run(this);
            
            yield return new WaitForSeconds(2f);
            
            yield return posTween.Reverse().Run(this);

            gameObject.SetActive(false);
        }
    }
}
