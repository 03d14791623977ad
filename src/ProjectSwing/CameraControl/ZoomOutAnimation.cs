/*
 * Starts the camera zoomed in at an offset and animates it out to normal zoom and player following
 * over two unscaled seconds. One Interpolator drives CameraAspectFixer's zoom level, and the other
 * drives CameraMovement.absolutePosition. Without a tutorial to show, the game-started event runs
 * both as coroutines. While the tutorial runs, DelayedUpdate steps them from touch input instead.
 * When the position interpolator finishes, it clears absolutePosition, which hands the camera back
 * to player following.
 */
using Beldaria.Utility;
using ProjectSwing.Initialization;
using ProjectSwing.Player;
using ProjectSwing.Tutorial;
using UnityEngine;

namespace ProjectSwing.CameraControl
{
    public class ZoomOutAnimation : DependentMonoBehaviour
    {
        private const float ZOOM_OUT_DURATION = 2.0f;
        private const float ZOOM_IN_LEVEL = 1.7f;
        private static readonly Vector2 CameraOffset = new Vector2(-8.7f, 2.28f);
        private static readonly Easing.EasingMethod ZoomOutEasing = Easing.EaseInOutQuart;

        private Interpolator _zoomInterpolator;
        private Interpolator _positionInterpolator;
        private CameraAspectFixer _aspectFixer;
        private CameraMovement _cameraMovement;
        private PlayerInput _playerInput;

        protected override void DelayedAwake()
        {
            _playerInput = FindObjectOfType<PlayerInput>();
            _aspectFixer = GetComponent<CameraAspectFixer>();
            _cameraMovement = GetComponent<CameraMovement>();
            // The offset and zoom are applied right away, so the camera begins zoomed in before
            // any animation runs.
            _cameraMovement.absolutePosition = CameraOffset;
            _aspectFixer.SetZoomLevel(ZOOM_IN_LEVEL);

            _zoomInterpolator = new Interpolator(val => _aspectFixer.SetZoomLevel(val))
            {
                start = ZOOM_IN_LEVEL,
                end = 1,
                duration = ZOOM_OUT_DURATION,
                easingMethod = ZoomOutEasing,
                useTimeScale = false
            };

            // The value runs from 1 to 0 and scales the offset toward the origin. Halfway, the
            // camera sits at (-4.35, 1.14).
            _positionInterpolator = new Interpolator(t => { _cameraMovement.absolutePosition = t * CameraOffset; })
            {
                start = 1,
                end = 0,
                duration = ZOOM_OUT_DURATION,
                easingMethod = ZoomOutEasing,
                useTimeScale = false,
                finishedAction = () => { _cameraMovement.absolutePosition = null; }
            };

            D.gameEvents.gameStarted += OnGameStarted;
        }

        protected override void DelayedUpdate()
        {
            // During the tutorial, holding a touch advances the zoom-out, and in the first rotation
            // letting go runs it back.
            if (D.tutorialState.isRunningTutorial && _playerInput)
            {
                if (_playerInput.touchDown)
                {
                    // Both interpolators are stepped by the same unscaled amount, so zoom and
                    // position stay in step.
                    _zoomInterpolator.Step(Time.unscaledDeltaTime);
                    _positionInterpolator.Step(Time.unscaledDeltaTime);
                }
                else if (D.tutorialState.currentPhase == TutorialState.Phase.FirstRotation && !_playerInput.touchWasDown)
                {
                    _zoomInterpolator.Step(-Time.unscaledDeltaTime);
                    _positionInterpolator.Step(-Time.unscaledDeltaTime);
                }
            }
        }

        protected override void OnDestroyedAfterAwake()
        {
            D.gameEvents.gameStarted -= OnGameStarted;
        }

        private void OnGameStarted()
        {
            // When shouldShowTutorial is set, nothing starts here, and the zoom-out moves only as
            // DelayedUpdate steps it.
            if (!D.tutorialState.shouldShowTutorial)
            {
                StartCoroutine(_zoomInterpolator.Interpolate());
                StartCoroutine(_positionInterpolator.Interpolate());
            }
        }
    }
}
