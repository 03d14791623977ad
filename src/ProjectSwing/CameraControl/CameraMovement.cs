/*
 * Moves this camera vertically toward the player, holds it at a fixed position while
 * absolutePosition is set, and shakes it through a Shaker on hard collisions and lost lives.
 * DelayedAwake does the setup and event subscriptions, and OnDestroyedAfterAwake removes the
 * subscriptions. The per-frame logic runs in DelayedLateUpdate. CameraUtility provides static
 * queries of the main camera's vertical bounds and its horizontal half-width.
 */
using Beldaria.Utility;
using ProjectSwing.Initialization;
using ProjectSwing.Player;
using UnityEngine;

namespace ProjectSwing.CameraControl
{
    public class CameraMovement : DependentMonoBehaviour
    {
        [SerializeField]
        private Camera _backgroundCamera;

        private PlayerMain _player;
        private float _targetY;
        private float _effectY;
        
        private Shaker _shaker;

        /// <summary>
        /// While non-null, the camera is placed here every LateUpdate instead of following the
        /// player. Setting it back to null resumes following.
        /// </summary>
        public Vector2? absolutePosition { get; set; }

        protected override void DelayedAwake()
        {
            _shaker = new Shaker(transform);
            
            _player = FindObjectOfType<PlayerMain>();
            
            D.gameEvents.playerLostALife += OnPlayerLostALife;
            D.gameEvents.playerCollided += OnPlayerCollided;
        }

        private void OnPlayerCollided(float force)
        {
            // Collisions below force 20 are ignored, and forces are capped at 50, so the strongest
            // shake is magnitude 2, frequency 1, over 0.2 s. Force 25 gives 1, 0.5 and 0.1.
            if(force < 20)
                return;
            
            force = Mathf.Min(force, 50);
            _shaker.Shake(force * 0.04f, force * 0.02f, force * 0.004f);
        }

        protected override void OnDestroyedAfterAwake()
        {
            D.gameEvents.playerLostALife -= OnPlayerLostALife;
            D.gameEvents.playerCollided -= OnPlayerCollided;
        }

        private void OnPlayerLostALife(DeathSource deathSource)
        {
            _shaker.Shake(3, 2, 0.2f);
        }

        protected override void DelayedLateUpdate()
        {
            if (absolutePosition != null)
            {
                transform.SetPosY(absolutePosition.Value.y);
                transform.SetPosX(absolutePosition.Value.x);
                _backgroundCamera.transform.localPosition = -absolutePosition.Value;
            }
            else
            {
                // Back to following, the background camera returns to its own place.
                _backgroundCamera.transform.localPosition = Vector3.zero;
                HandleRegularCamera();
            }
        }
        
        private void HandleRegularCamera()
        {
            // While the player is dead, the camera stays where it is.
            if (!_player.isAlive)
                return;

            var playerPosY = _player.transform.position.y;
            var diff = playerPosY - transform.position.y;
            // The dead zone is asymmetric. The camera moves up once the player is more than 1 unit
            // above it, but moves down only after the player is more than 20 units below.
            var distance = 20f;

            if (diff > 0)
                distance = 1;

            diff = Mathf.Abs(diff);

            // Speed grows with the distance past the dead zone. With the player 5 units above,
            // _effectY is 40, so the camera climbs 40 units per second.
            if (diff > distance)
                _effectY = (diff - distance) * 10;
            else
                _effectY = 0;

            // The Min and Max clamps stop the camera from passing the player within a single
            // frame.
            if (playerPosY > transform.position.y)
                transform.SetPosY(Mathf.Min(playerPosY, transform.position.y + _effectY * Time.deltaTime));
            else if (playerPosY < transform.position.y)
                transform.SetPosY(Mathf.Max(playerPosY, transform.position.y - _effectY * Time.deltaTime));
        }
    }

    public static class CameraUtility
    {
        /// <summary>
        /// The comparisons are strict, so a point exactly on the top or bottom edge counts as
        /// outside.
        /// </summary>
        public static bool IsWithinTopAndBottomCamBounds(Vector2 position)
        {
            return position.y < GetCameraTop() && position.y > GetCameraBottom();
        }

        /// <summary>
        /// Half the visible width: the orthographic size is half the view height, multiplied by
        /// width over height.
        /// </summary>
        public static float GetHorizontalScreenBoundInWorldSpace()
        {
            var cam = Camera.main;
            var screenAspect = (float)Screen.width / Screen.height;

            return cam.orthographicSize * screenAspect;
        }

        public static float GetCameraTop()
        {
            var cam = Camera.main;
        
            return cam.transform.position.y + cam.orthographicSize;
        }

        public static float GetCameraBottom()
        {
            var cam = Camera.main;
        
            return cam.transform.position.y - cam.orthographicSize;
        }
    }
}
