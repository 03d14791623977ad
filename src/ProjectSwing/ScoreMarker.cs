/*
 * A height marker that deactivates itself after DelayedAwake and reappears when UpdatePosition
 * sets its y. CheckIfPassed fires once when the player reaches that height: it plays a sound and
 * particles, hides the title and other parts, and destroys the marker five seconds later.
 * WithTitle returns the marker so it can be chained.
 */
using Beldaria.Utility;
using ProjectSwing.Initialization;
using ProjectSwing.Player;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing
{
    public class ScoreMarker : DependentMonoBehaviour
    {
        [SerializeField]
        private Text _titleText;
        [SerializeField]
        private ParticleSystem _passedParticleSystem;
        [SerializeField]
        private GameObject _disableOnPassed;
        [SerializeField]
        private CanvasGroup _fadeGroup;

        private Rigidbody2D[] _childBodies;

        public bool wasPassed { get; private set; }

        protected override void DelayedAwake()
        {
            _childBodies = GetComponentsInChildren<Rigidbody2D>();
            gameObject.SetActive(false);
        }

        public ScoreMarker WithTitle(string title)
        {
            _titleText.text = title;

            return this;
        }

        public void CheckIfPassed(PlayerMain player)
        {
            if (gameObject.activeSelf && !wasPassed) {
                if (player.transform.position.y >= transform.position.y) {
                    Beldaria.Audio.Sounds.PassHighscore.Play();
                    _disableOnPassed.SetActive(false);
                    _passedParticleSystem.Play(true);
                    _titleText.gameObject.SetActive(false);
                    wasPassed = true;

                    Destroy(gameObject, 5);
                }
            }
        }

        public void UpdatePosition(float yPos)
        {
            transform.SetPosY(yPos);
            gameObject.SetActive(true);
        }
    }
}
