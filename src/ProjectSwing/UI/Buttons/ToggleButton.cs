/*
 * Base for two-state settings buttons. Subclasses define isActive from their own stored setting
 * and implement OnActivate and OnDeactivate to change it. A click calls whichever method flips the
 * state. It then tweens the background toward dark for off or back for on over 0.3 seconds and
 * swaps the on and off icons. On enable, the color and icons snap to the current state without
 * animation, so changes made elsewhere show when the button reappears.
 */
using Beldaria.Tweening.Tweens;
using ProjectSwing.Initialization;
using UnityEngine;
using UnityEngine.UI;
using RenveVex.Tweening;
using static Beldaria.Utility.Easing;

namespace ProjectSwing.UI.Buttons
{
    public abstract class ToggleButton : DependentMonoBehaviour
    {
        [SerializeField] private Graphic _background;
        [SerializeField] private GameObject _onGameObject;
        [SerializeField] private GameObject _offGameObject;

        private BackAndForthTween _colorTween;

        /// <summary>
        /// The off color is this fraction of the way from the background color to black, so 0.6
        /// keeps 40 percent of each color channel.
        /// </summary>
        private float DARKEN_AMOUNT = 0.6f;

        protected abstract bool isActive { get; }

        protected override void NormalAwake()
        {
            // The on color is whatever the background has at Awake.
            _colorTween = new BackAndForthTween(
                new GraphicColorTween()
                    .WithTarget(_background)
                    .From(_background.color)
                    .To(Color.Lerp(_background.color, Color.black, DARKEN_AMOUNT))
                    .InDuration(0.3f)
                    .WithEasing(EaseOutSine), this);

            GetComponent<Button>().onClick.AddListener(Toggle);
        }

        protected override void NormalOnEnable()
        {
            if (isActive)
            {
                _colorTween.SnapToStart();
            }
            else
            {
                _colorTween.SnapToEnd();
            }

            UpdateIcon();
        }

        private void Toggle()
        {
            if (isActive)
            {
                OnDeactivate();
            }
            else
            {
                OnActivate();
            }
            UpdateUI();
        }

        protected void UpdateUI()
        {
            // No animation runs while the button is inactive; NormalOnEnable snaps to the right
            // state when it is enabled again.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            // Read after the subclass has changed its setting, so this is the new state.
            if ((isActive))
            {
                _colorTween.RunBackwards();
            }
            else
            {
                _colorTween.RunForward();
            }

            UpdateIcon();
        }

        private void UpdateIcon()
        {
            if (isActive)
            {
                _onGameObject.SetActive(true);
                _offGameObject.SetActive(false);
            }
            else
            {
                _onGameObject.SetActive(false);
                _offGameObject.SetActive(true);
            }
        }

        protected abstract void OnDeactivate();
        protected abstract void OnActivate();
    }
}
