/*
 * Swaps the visible trail to match the equipped character, falling back to the serialized default
 * when the character has no trail prefab. Each trail prefab is instantiated under this object once
 * and cached per prefab, so later swaps only toggle active state.
 */
using System.Collections.Generic;
using Beldaria.Utility;
using ProjectSwing.Shop.Backend;
using UnityEngine;

namespace ProjectSwing.Player {
    public class PlayerTrail : MonoBehaviour {
        [SerializeField] private GameObject _defaultTrail = null;

        private GameObject _currentTrail = null;
        private readonly Dictionary<GameObject, GameObject> _prefabToInstance = new Dictionary<GameObject, GameObject>();

        public void Setup(CharacterProduct character) {
            var info = character.information as CharacterInformation;
            
            if(_currentTrail == null) {
                _currentTrail = _defaultTrail;
            }
            // The current trail is hidden first; on the very first call that is the default trail.
            _currentTrail.SetActive(false);
            
            if(info.trail != null) {
                //Turns out instantiating on demand can lead to frame drops
                var instance = _prefabToInstance.GetIfExists(info.trail);
                if(instance == null) {
                    instance = Instantiate(info.trail, transform);
                    _prefabToInstance.Add(info.trail, instance);
                }
                _currentTrail = instance;
                
            } else {
                _currentTrail = _defaultTrail;
            }
            _currentTrail.SetActive(true);
        }

        public void Clear() {
            // Empties every TrailRenderer under the current trail, erasing segments already drawn.
            var trailRenderers = _currentTrail.GetComponentsInChildren<TrailRenderer>();
            foreach(var trailRenderer in trailRenderers) {
                trailRenderer.Clear();
            }
        }
    }
}
