/*
 * Attaches the player to a point with 2D hinge joints and pushes the player around it. ConnectTo
 * places this object at the target and stores a rope length of at least MIN_LENGTH; the rope stays
 * slack until the player would pass that length next frame. Then hinge joints are added on the
 * player and on this object, the stretched event fires, and one frame later the player's saved
 * speed is reapplied. While stretched and slower than STOP_BOOST_VELOCITY_THRESHOLD, Update adds
 * velocity tangent to the rope in the direction of travel. Disconnect removes the joints, silences
 * the looping sound and fires disconnected.
 */
using ProjectSwing.TimeScaleManagement;
using UnityEngine;
using Beldaria.Audio;
using Beldaria.Logging;
using Beldaria.Utility;

namespace ProjectSwing.Player {
    public class Rope : MonoBehaviour {
        public event System.Action stretched;
        public event System.Action disconnected;
        
        private const float MIN_SLACK_FOR_SNAP_SOUND = 1f;

        private const float MAX_RANGE = 20f;
        private const float MAX_RANGE_WITHOUT_CEREAL = 15f;
        
        //If length is too short, it will not pull the player toward.
        private const float MIN_LENGTH = 5f;

        private const float BOOST_INCREASE_PER_SECOND = 0f;
        
        //This is how much "speed" we boost the player by when their velocity is zero 
        private const float BOOST_AT_0_VELOCITY = 50f;
        
        //Default boost 
        private const float NORMAL_BOOST = 30f;
        
        //When velocity is above this threshold, we start boosting at NORMAL_BOOST
        private const float NORMAL_BOOST_VELOCITY_THRESHOLD = 7f;

        //When velocity is higher than this, we no longer boost
        private const float STOP_BOOST_VELOCITY_THRESHOLD = 45f;

        
        [SerializeField] private GameObject _player = null;
        
        private HingeJoint2D _joint = null;
        private HingeJoint2D _anchorJoint = null;
        
        private RopeDrawer _ropeDrawer = null;
        
        private bool _didConnect;
        private bool _didStretch;
        private float _initialRopeLength;
        private float _extraboost;
        private float _playerStretchVelocity;
        private int _stretchFrame;
        private bool _shouldPlaySnap = false;

        private static readonly Easing.EasingMethod BoostEasing = Easing.EaseOutExpo;

        private PlayerPhysicsTracker _physicsTracker;
        private AudioSourceWrapper _insuspendedSound;
        private Transform _playerTransform;
        
        private bool _tookCereal;

        
        private Rigidbody2D _playerRigidbody => _physicsTracker.rigidbody;

        public bool isConnected => _didConnect;

        /// <summary>
        /// Picking up cereal raises the range from 15 to 20 for the rest of this object's life,
        /// since nothing here clears _tookCereal.
        /// </summary>
        public float maxRange {
            get {
                if(_tookCereal) {
                    return MAX_RANGE;
                }
                return MAX_RANGE_WITHOUT_CEREAL;
            }
        }

        private void Awake() {
            _ropeDrawer = GetComponentInChildren<RopeDrawer>();
            _playerTransform = _player.transform;
            _physicsTracker = _player.GetComponent<PlayerPhysicsTracker>();
            
            //This is better than the "on rope insuspension" sound, because it loops.
            _insuspendedSound = Sounds.RopeInsuspension.Play(null);
            _insuspendedSound.volume = 0;
            AudioPlayer.LockAudioSource(_insuspendedSound, gameObject);
            
            D.gameEvents.tookCereal += OnTookCereal;
        }

        private void OnTookCereal() {
            _tookCereal = true;
        }

        private void OnDestroy() {
            _insuspendedSound.Stop();
            AudioPlayer.UnlockAudioSource(_insuspendedSound, gameObject);
            D.gameEvents.tookCereal -= OnTookCereal;
        }

        public bool ConnectTo(Vector3 position) {
            // Fails when already connected or when the target is beyond maxRange in 2D, and leaves
            // all state unchanged.
            if(_didConnect || Vector2.Distance(_playerTransform.position, position) > maxRange) {
                return false;
            }
            Sounds.RopeEngage.Play();

            _shouldPlaySnap = false;
            _didConnect = true;
            
            transform.position = new Vector3(position.x, position.y, 0);
            _initialRopeLength = Vector2.Distance(transform.position, _playerTransform.position);
            // For example, a target 3 units away still gets a 5-unit length, so the player moves 2
            // more units before the rope tightens.
            _initialRopeLength = Mathf.Max(_initialRopeLength, MIN_LENGTH);
            transform.rotation = Quaternion.identity;
			
            _ropeDrawer.gameObject.SetActive(true);
            UpdateRopeDrawer();

            CheckStretch();
            
            return true;
        }

        private void CheckStretch() {
            //If the next frame, we are further than length, set rope 
            var distanceToTarget = Vector2.Distance(transform.position, (Vector2)_playerTransform.position + _playerRigidbody.velocity * Time.deltaTime);
            // Predicting with the current velocity lets the joint form just before the player
            // would pass the stored length.
            if(distanceToTarget > _initialRopeLength) {
                if(_shouldPlaySnap) {
                    Sounds.RopeSuspension.Play();
                }
                _insuspendedSound.volume = 1;
                
                // The speed is saved so Update can reapply it along the current direction one
                // frame after the joints are added.
                _playerStretchVelocity = _physicsTracker.velocityMagnitude;
                
                _stretchFrame = Time.frameCount;
                
                _joint = _player.gameObject.AddComponent<HingeJoint2D>();
                _joint.anchor = Vector3.zero;
                _joint.connectedBody = GetComponent<Rigidbody2D>();
				
                // With no connected body set, this hinge pins this object to a fixed world point.
                _anchorJoint = gameObject.AddComponent<HingeJoint2D>();
                _anchorJoint.anchor = Vector3.zero;

                var newLength = Vector2.Distance(transform.position, _playerTransform.position);
                // The length is remeasured from the actual position, because the check above used
                // a predicted one.
                _initialRopeLength = newLength;
        
                _didStretch = true;
                stretched.SafeInvoke();
            }
        }
		
        private float GetRopeSlack() {
            var currentLength = Vector3.Distance(transform.position, _playerTransform.position);
            // Slack is how much shorter the distance is than the stored length, never negative; 8
            // units apart on a 10-unit rope gives 2.
            return Mathf.Max(_initialRopeLength - currentLength, 0);
        }

        private void Update() {
            // The extra boost grows every frame, connected or not, and nothing here resets it.
            _extraboost += BOOST_INCREASE_PER_SECOND * Time.deltaTime;

            if(!_didConnect) {
                return;
            }
		
            UpdateRopeDrawer();
		
            if(!_didStretch) {
                CheckStretch();
            } else {
                if(Time.frameCount == _stretchFrame + 1) {
                    _playerRigidbody.velocity = _physicsTracker.velocityNormalized * _playerStretchVelocity;
                }
            }
		
            //We need to give it some extra boost to be sure that we actually will reach our anchor.
            //If we don't, the joint is removed, but the player keeps chugging along at super speed
            if(_didStretch && _physicsTracker.velocityMagnitude < STOP_BOOST_VELOCITY_THRESHOLD) {
                // Crossing the rope vector with the forward axis gives a tangent; it is flipped to
                // point along the current velocity, so the boost never brakes the swing.
                var rotationDirection = (Vector2)Vector3.Cross(_playerTransform.position - transform.position, Vector3.forward).normalized;
                if(Vector3.Dot(_playerRigidbody.velocity, rotationDirection) < 0) {
                    rotationDirection *= -1;
                }
			
                //Boost 
                float boostT = _physicsTracker.velocityMagnitude / NORMAL_BOOST_VELOCITY_THRESHOLD;
                // boostT maps speed 0 to 7 onto 0 to 1, so a speed of 3.5 gives 0.5, and any speed
                // of 7 or more gives 1.
                boostT = Mathf.Clamp01(boostT);
                
                float boost = BoostEasing(BOOST_AT_0_VELOCITY, NORMAL_BOOST, boostT) + _extraboost;
                Vector2 boostDir = rotationDirection * boost*Time.deltaTime;
                
                _playerRigidbody.velocity += boostDir;
            }
        }

        private void UpdateRopeDrawer() {
            var slack = GetRopeSlack();
            _ropeDrawer.slack = slack;
            
            if(slack > MIN_SLACK_FOR_SNAP_SOUND) {
                // Once slack exceeds one unit during a connection, the snap sound plays when the
                // rope next tightens; ConnectTo clears this flag.
                _shouldPlaySnap = true;
            }
            
            _ropeDrawer.SetAnchors(transform.position, _playerTransform.position);
        }

        public void Disconnect() {
            if(_didConnect) {
                Sounds.RopeDetach.Play();

                _insuspendedSound.volume = 0;

                _didConnect = false;
                _didStretch = false;
				
                // Destroying the joints releases the player, who keeps whatever velocity the
                // boosts gave.
                Destroy(_joint);
                Destroy(_anchorJoint);
				
                _ropeDrawer.ClearRope();
                _ropeDrawer.gameObject.SetActive(false);
                disconnected.SafeInvoke();
            }
        }
    }
}
