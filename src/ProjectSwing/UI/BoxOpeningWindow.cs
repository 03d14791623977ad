/*
 * A window that fades in and out and reports taps. A pointer-down sets a skip flag, which AwaitTap
 * consumes so a caller can wait for a single tap, and a didTap flag that stays set until
 * ResetDidTap. Closing fades the window out and destroys every OpenableBehaviour object below it
 * and every direct child that has a ParticleSystem.
 */
using System.Collections;
using ProjectSwing.Gifts.UI;
using ProjectSwing.UI.Transitions;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ProjectSwing.UI
{
    public class BoxOpeningWindow : UIModule, IPointerDownHandler
    {
        private CanvasFadeTransition _canvasFadeTransition;
        /// <summary>
        /// Set by a tap and cleared by AwaitTap when it sees it, so each tap ends at most one wait.
        /// </summary>
        private bool _shouldSkip;

        public bool didTap { get; private set; }

        protected override void OnInitModule()
        {
            CanvasGroup canvasGroup = GetComponent<CanvasGroup>();

            _canvasFadeTransition = new CanvasFadeTransition(canvasGroup, 0f, 1f);
        }

        public void OnOpen()
        {
            _canvasFadeTransition.MoveIn();
        }

        public void OnClose()
        {
            _canvasFadeTransition.MoveOut();
            DestroyOpenableIfExists();
            DestroyParticlesIfExists();
        }

        /// <summary>
        /// Call this before AwaitTap to discard an earlier tap; otherwise AwaitTap would finish at
        /// once.
        /// </summary>
        public void ResetAwaitTap()
        {
            _shouldSkip = false;
        }

        public void ResetDidTap()
        {
            didTap = false;
        }

        public IEnumerator AwaitTap()
        {
            // Polls once per frame until a tap arrives.
            while (!_shouldSkip)
            {
                yield return null;
            }
            _shouldSkip = false;
        }

        public void DestroyOpenableIfExists()
        {
            foreach (OpenableBehaviour openableBehaviour in GetComponentsInChildren<OpenableBehaviour>())
            {
                Destroy(openableBehaviour.gameObject);
            }
        }

        public void DestroyParticlesIfExists()
        {
            foreach (Transform child in transform)
            {
                if (child.GetComponent<ParticleSystem>() != null)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            _shouldSkip = true;
            didTap = true;
            D.gameEvents.InvokeClickedInBoxOpeningWindow();
        }
    }
}
