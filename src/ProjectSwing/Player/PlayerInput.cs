/*
 * Tracks whether the single press input is held, from the listed keys in Update or from pointer
 * down and up events on this object. Each press or release sets touchDown and raises InputHappened
 * followed by InputDown or InputUp. LateUpdate copies touchDown into touchWasDown, so during the
 * next frame touchDown && !touchWasDown marks a new press.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ProjectSwing.Player {
    public class PlayerInput : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
        private static readonly KeyCode[] PCControls = {
            KeyCode.Space,
            KeyCode.W,
            KeyCode.S,
            KeyCode.UpArrow,
            KeyCode.DownArrow
        };
        
        public bool touchDown { get; private set; }
        public bool touchWasDown { get; private set; }

        void Update() {
            // Only a key going down or up in this frame changes state; if any listed key goes
            // down, release checks are skipped for that frame, and releasing any one of several
            // held keys counts as a release.
            if(PCControls.Any(Input.GetKeyDown)) {
                touchDown = true;
                
                D.gameEvents.InvokePlayerInputHappened();
                D.gameEvents.InvokePlayerInputDown();
                
            } else if(PCControls.Any(Input.GetKeyUp)) {
                touchDown = false;
                
                D.gameEvents.InvokePlayerInputHappened();
                D.gameEvents.InvokePlayerInputUp();
            }
        }

        void LateUpdate() {
            // Runs after the frame's Update calls, so the previous value is kept for comparison
            // during the next frame.
            touchWasDown = touchDown;
        }

        public void OnPointerDown(PointerEventData eventData) {
            touchDown = true;
            
            D.gameEvents.InvokePlayerInputHappened();
            D.gameEvents.InvokePlayerInputDown();
        }

        public void OnPointerUp(PointerEventData eventData) {
            touchDown = false;
            
            D.gameEvents.InvokePlayerInputHappened();
            D.gameEvents.InvokePlayerInputUp();
        }
    }
}
