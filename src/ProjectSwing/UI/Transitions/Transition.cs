/*
 * Builds show and hide animations for UI components. Transition sets a tween from start to end
 * with EaseOutQuart, capped delta time and a default of 0.5 seconds, then hands it to a
 * controller. StandardTweenController replays the tween from its start to move in, and a reversed
 * clone to move out. BackAndForthTweenController runs one BackAndForthTween forward or backward.
 * Transition handles activation and CanvasGroup interactability around each move. It runs moves on
 * the shared coroutine runner, stopping its previous move first. The three subclasses fix the
 * tween: anchored position, CanvasGroup alpha or Graphic alpha.
 */
using System.Collections;
using RenveVex.Tweening;
using Beldaria.Tweening;
using UnityEngine;
using Coroutines = Beldaria.Utility.CoroutineRunner;

namespace ProjectSwing.UI.Transitions
{
    public class AnchoredPosTransition : Transition<RectTransform, Vector2>
    {
        /// <summary>
        /// Only this subclass exposes controlActiveState and supportBackAndForth; the fade
        /// subclasses always control the active state and use the standard controller.
        /// </summary>
        public AnchoredPosTransition(Vector2 start, Vector2 end, RectTransform target, bool controlActiveState = true,
            float? duration = null, bool supportBackAndForth = false) :
            base(new Beldaria.Tweening.Tweens.AnchoredPosTween(), target, start, end, controlActiveState, duration, supportBackAndForth)
        {
        }
    }

    public class BackAndForthTweenController : ITweenController
    {
        private BackAndForthTween _tween;

        public BackAndForthTweenController(IBaseTween tween)
        {
            _tween = new BackAndForthTween(tween);
        }

        public IEnumerator MoveIn()
        {
            yield return _tween.RunForward();
        }

        public IEnumerator MoveOut()
        {
            yield return _tween.RunBackwards();
        }

        public void MoveInInstantly()
        {
            _tween.SnapToEnd();
        }

        public void MoveOutInstantly()
        {
            _tween.SnapToStart();
        }
    }

    public class CanvasFadeTransition : Transition<CanvasGroup, float>
    {
        public CanvasFadeTransition(CanvasGroup target, float start, float end, float? duration = null) :
            base(new Beldaria.Tweening.Tweens.CanvasGroupAlphaTween(), target, start, end, true, duration)
        {
        }
    }

    public class GraphicAlphaTransition : Transition<UnityEngine.UI.Graphic, float>
    {
        public GraphicAlphaTransition(UnityEngine.UI.Graphic target, float start, float end, float? duration = null) :
            base(new Beldaria.Tweening.Tweens.GraphicAlphaTween(), target, start, end, true, duration)
        {
        }
    }

    public class StandardTweenController<TTarget, TValue> : ITweenController
    {
        private readonly BaseTween<TTarget, TValue> _tween;
        private readonly BaseTween<TTarget, TValue> _reversedTween;

        public StandardTweenController(BaseTween<TTarget, TValue> tween)
        {
            _tween = tween;
            _reversedTween = _tween.Clone().Reverse(false);
        }

        public IEnumerator MoveIn()
        {
            // Snapping first means an interrupted MoveIn restarts from the hidden value, a visible
            // jump back.
            _tween.SnapToStart();
            yield return _tween.Run();
        }

        public IEnumerator MoveOut()
        {
            // Likewise, a panel halfway in snaps to the reversed tween's start before moving out.
            _reversedTween.SnapToStart();
            yield return _reversedTween.Run();
        }

        public void MoveInInstantly()
        {
            _tween.SnapToEnd();
        }

        public void MoveOutInstantly()
        {
            _tween.SnapToStart();
        }
    }

    public class Transition<TTarget, TValue> where TTarget : Component
    {
        public const float STANDARD_DURATION = 0.5f;

        private readonly ITweenController _tweenController;

        private readonly TTarget _target;
        private readonly bool _controlActiveState;
        /// <summary>
        /// True only when the target has a CanvasGroup that was interactable at construction;
        /// otherwise interactability is never touched.
        /// </summary>
        private readonly bool _controlInteractability;
        private readonly CanvasGroup _canvasGroup;

        private Coroutine _currentCoroutine;

        public Transition(BaseTween<TTarget, TValue> tween, TTarget target, TValue start, TValue end,
            bool controlActiveState, float? duration, bool supportBackAndForth = false)
        {
            _controlActiveState = controlActiveState;

            duration = duration ?? STANDARD_DURATION;

            _target = target;

            tween = tween.WithTarget(target)
                         .From(start)
                         .To(end)
                         .InDuration(duration.Value)
                         .WithEasing(Beldaria.Utility.Easing.EasingMethods.EaseOutQuart)
                         .CapDeltaTime();

            _tweenController = supportBackAndForth ? new BackAndForthTweenController(tween) as ITweenController : new StandardTweenController<TTarget, TValue>(tween);

            // Looks only on the target's own GameObject.
            _canvasGroup = _target.GetComponent<CanvasGroup>();
            if (_canvasGroup != null)
            {
                _controlInteractability = _canvasGroup.interactable;
            }
        }

        public void MoveOutInstantly()
        {
            _tweenController.MoveOutInstantly();

            // Sets the hidden state at once, deactivating the target when active state is
            // controlled.
            SetActive(false);
            SetInteractable(false);
        }

        public Coroutine MoveIn()
        {
            StopCurrentCoroutine();

            // Runs on the shared runner rather than on the target, so a move can start while the
            // target's object is still inactive.
            _currentCoroutine = Coroutines.Start(MoveInCoroutine());

            return _currentCoroutine;
        }

        private void StopCurrentCoroutine()
        {
            Coroutines.Stop(_currentCoroutine);
        }

        private IEnumerator MoveInCoroutine()
        {
            SetActive(true);
            // Input stays off during the slide and is enabled only after it completes. A MoveOut
            // that interrupts leaves it off.
            SetInteractable(false);

            yield return _tweenController.MoveIn();

            SetInteractable(true);
        }

        public Coroutine MoveOut()
        {
            StopCurrentCoroutine();

            _currentCoroutine = Coroutines.Start(MoveOutCoroutine());

            return _currentCoroutine;
        }

        private IEnumerator MoveOutCoroutine()
        {
            SetInteractable(false);

            yield return _tweenController.MoveOut();

            // Deactivated only after the tween ends, so the whole move-out is visible.
            SetActive(false);
        }

        private void SetActive(bool value)
        {
            if (_controlActiveState)
            {
                _target.gameObject.SetActive(value);
            }
        }

        private void SetInteractable(bool value)
        {
            if (!_controlInteractability)
            {
                return;
            }

            _canvasGroup.interactable = value;
        }
    }
}
