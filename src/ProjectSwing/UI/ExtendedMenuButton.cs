/*
 * Slides a menu panel up into its authored position to show it, and back down by its own height to
 * hide it, while rotating an arrow 180 degrees. Init forces the parent layout and the menu's
 * ContentSizeFitter to update so the position and height read afterward are final. Both motions
 * are BackAndForthTweens, run forward to show and backward to hide. Each click plays an open or
 * close sound and flips the state; game start always hides. The slide tween is rebuilt whenever
 * the menu height changes and snapped to the current state, so a resize does not make the panel
 * jump.
 */
using RenveVex.Tweening;
using Beldaria.Audio;
using Beldaria.Tweening.Tweens;
using static Beldaria.Utility.Easing;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.UI
{
    public class ExtendedMenuButton : UIModule
    {
        [SerializeField] private RectTransform _menu;
        [SerializeField] private Transform _rotatingArrow;

        private BackAndForthTween _arrowTween;
        private bool _isShown;

        private BackAndForthTween _extendTween;
        private Vector2 _startPos;
        private float _previousHeight;

        public ExtendedMenuButton()
        {
            KeepActiveInitially();
        }

        protected override void OnInitModule()
        {
            // Disabling and re-enabling the layout group marks it dirty before the forced canvas
            // update below.
            transform.parent.GetComponentInChildren<VerticalLayoutGroup>().enabled = false;
            transform.parent.GetComponentInChildren<VerticalLayoutGroup>().enabled = true;

            Canvas.ForceUpdateCanvases();
            _menu.GetComponent<ContentSizeFitter>().SetLayoutVertical();

            // The authored position is the shown state; the hidden state is below it.
            _startPos = _menu.anchoredPosition;

            GetComponent<Button>().onClick.AddListener(OnClicked);

            // Arrow Tween //
            _arrowTween = new BackAndForthTween(new LocalRotationTween()
                                                .WithTarget(_rotatingArrow)
                                                .From(Quaternion.Euler(0, 0, 180f) * _rotatingArrow.localRotation)
                                                .To(_rotatingArrow.localRotation)
                                                .InDuration(0.35f)
                                                .WithEasing(EasingMethods.EaseOutSine), this);

            // _previousHeight starts at 0, so any non-zero height builds the tween on this first
            // call.
            GetExtendTween().SnapToStart();
            _arrowTween.SnapToStart();
        }

        private BackAndForthTween GetExtendTween()
        {
            float newHeight = _menu.rect.height;
            
            if (!Mathf.Approximately(_previousHeight, newHeight))
            {
                // Example: a start position of (0, 50) and a height of 200 give a hidden position
                // of (0, -150) and a shown position of (0, 50).
                Vector2 start = _startPos + (Vector2.down * _menu.rect.height);
                Vector2 end = _startPos;

                _extendTween = new BackAndForthTween(new AnchoredPosTween()
                                                     .WithTarget(_menu)
                                                     .From(start)
                                                     .To(end)
                                                     .InDuration(0.5f)
                                                     .WithEasing(EasingMethods.EaseOutQuart), this);

                if (_isShown)
                {
                    _extendTween.SnapToEnd();
                }
                else
                {
                    _extendTween.SnapToStart();
                }
                
                _previousHeight = newHeight;
            }

            return _extendTween;
        }

        private void OnClicked()
        {
            if (_isShown)
            {
                Sounds.ExpandMenuClose.Play();
            }
            else
            {
                Sounds.ExpandMenuOpen.Play();
            }
            
            SetIsShown(!_isShown);
        }

        private void SetIsShown(bool shown)
        {
            // Fetched before _isShown changes, so a rebuilt tween snaps to the old state and then
            // runs toward the new one.
            BackAndForthTween extendTween = GetExtendTween();

            _isShown = shown;

            if (_isShown)
            {
                extendTween.RunForward();
                _arrowTween.RunForward();
            }
            else
            {
                extendTween.RunBackwards();
                _arrowTween.RunBackwards();
            }
        }

        protected override void OnGameStarted()
        {
            SetIsShown(false);
        }
    }
}
