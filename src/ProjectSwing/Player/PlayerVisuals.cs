/*
 * Shows the models for the equipped character and spaceship under this object. It reacts to the
 * save broadcaster's change events and also applies the current state once at startup. Each model
 * is instantiated on first use, cached by product id and afterwards only toggled active. A new
 * instance is checked in the editor for the Player layer, and its unconnected 2D joints are bound
 * to the player's rigidbody. A spaceship change also sets this object's local offset, and a
 * character change reconfigures the trail. Without a Rigidbody2D in a parent, nothing is
 * subscribed or shown.
 */
using System.Collections.Generic;
using Beldaria.Logging;
using Beldaria.Utility;
using ProjectSwing.Initialization;
using ProjectSwing.Shop.Backend;
using UnityEngine;

namespace ProjectSwing.Player {
    public class PlayerVisuals : DependentMonoBehaviour {
        [SerializeField] private PlayerTrail _trail = null;

        private GameObject _activeCharacterInstance;
        private GameObject _activeSpaceshipInstance;
        private Rigidbody2D _playerRigidbody;
        private bool _isRealPlayerVisuals;

        private readonly Dictionary<string, GameObject> _characterIdToInstance = new Dictionary<string, GameObject>();
        private readonly Dictionary<string, GameObject> _spaceshipIdToInstance = new Dictionary<string, GameObject>(); 
        
        protected override void DelayedAwake() {
            _playerRigidbody = GetComponentInParent<Rigidbody2D>();
            // A rigidbody in the parents marks these as the live player's visuals, and the same
            // flag decides whether OnDestroyedAfterAwake unsubscribes.
            _isRealPlayerVisuals = _playerRigidbody != null;
            
            //Editor problems... Do we even want visuals in the editor?
            if(!_isRealPlayerVisuals) {
                return;
            }
            
            D.saveBroadcaster.usedCharacterIdChanged += OnUsedCharacterIdChanged;
            //Assume initial character ID
            OnUsedCharacterIdChanged();
            
            D.saveBroadcaster.usedSpaceshipIdChanged += OnUsedSpaceshipIdChanged;
            //Assume initial spaceship ID
            OnUsedSpaceshipIdChanged();
        }

        protected override void OnDestroyedAfterAwake() {
            if(!_isRealPlayerVisuals) {
                return;
            }
            
            D.saveBroadcaster.usedCharacterIdChanged -= OnUsedCharacterIdChanged;
            D.saveBroadcaster.usedSpaceshipIdChanged -= OnUsedSpaceshipIdChanged;
        }

        private void OnUsedSpaceshipIdChanged() {
            var spaceshipProduct = D.shop.GetEquippedSpaceship();
            
            UseVisual(spaceshipProduct.id, spaceshipProduct.information.prefab, ref _activeSpaceshipInstance, _spaceshipIdToInstance);
            var spaceshipInfo = (SpaceshipInformation)spaceshipProduct.information;
            transform.SetLocalPosXY(spaceshipInfo.visualsOffset);
        }

        private void OnUsedCharacterIdChanged() {
            var characterProduct = D.shop.GetEquippedCharacter();

            UseVisual(characterProduct.id, characterProduct.information.prefab, ref _activeCharacterInstance,
                _characterIdToInstance);

            _trail.Setup(characterProduct);
        }

        /// <summary>
        /// activeInstance is passed by ref so the character or spaceship field is replaced in
        /// place: the old instance is hidden, then the cached or newly made instance for id is
        /// shown.
        /// </summary>
        private void UseVisual(string id, GameObject prefab, ref GameObject activeInstance,
            IDictionary<string, GameObject> idToInstance) {

            if(activeInstance != null) {
                activeInstance.SetActive(false);
            }

            // On a miss, TryGetValue has already overwritten activeInstance with null, and the new
            // instance then takes its place.
            if(!idToInstance.TryGetValue(id, out activeInstance)) {
                activeInstance = Instantiate(prefab, transform);
                idToInstance[id] = activeInstance;

                AssertThatItUsesPlayerLayer(activeInstance);
                FixJoints(activeInstance);
            }
            
            activeInstance.gameObject.SetActive(true);
        }

        private void AssertThatItUsesPlayerLayer(GameObject target) {
            if(!Application.isEditor) {
                return;
            }

            // Logs at most one error, for the first transform not on the Player layer, and the
            // root itself is included in the check.
            foreach(var tr in target.GetComponentsInChildren<Transform>()) {
                if(LayerMask.LayerToName(tr.gameObject.layer) != "Player") {
                    Log.Error("All children of player visual need to be on player layer", tr);
                    break;
                }
            }
        }

        /// <summary>
        /// Rope prefab is given connected bodies, but we wanna use the actual player body
        /// </summary>
        private void FixJoints(GameObject target) {
            var joints = target.GetComponentsInChildren<Joint2D>();
            foreach(var joint in joints) {
                // Joints that already have a connected body keep it.
                if(joint.connectedBody == null) {
                    joint.connectedBody = _playerRigidbody;
                }
            }
        }
    }
}
