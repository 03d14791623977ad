/*
 * Shows one heart per remaining life in a row, each at its index times the prefab's width. It
 * matches livesTracker.livesLeft at init and on every change, adding hearts at the right end or
 * removing the last ones. Animations play from game start until the next aboutToStartNewRound
 * event. Removed hearts fade out and fall to y -100, then are destroyed. New hearts play the same
 * fade and fall tweens reversed. At other times hearts appear or vanish at once.
 */
using System.Collections.Generic;
using System.Linq;
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.UI
{
    public class LivesDisplay : UIModule
    {
        private const float ANIMATION_TIME = 0.5f;
        /// <summary>
        /// The y a removed heart falls to, and the far end of the reversed tween for a new heart.
        /// </summary>
        private const float FALL_HEART_TARGET = -100;

        [SerializeField] private RectTransform _lifePrefab;

        private readonly List<RectTransform> _currentHearts = new List<RectTransform>();
        private float _lifeWidth;
        private bool _animateHearts;

        protected override void OnInitModule()
        {
            _lifeWidth = _lifePrefab.rect.width;

            D.livesTracker.changedLivesLeft += ChangeHearts;
            D.gameEvents.aboutToStartNewRound += DisableAnimations;

            ChangeHearts();
        }

        private void DisableAnimations()
        {
            _animateHearts = false;
        }

        protected override void OnDestroyModule()
        {
            D.livesTracker.changedLivesLeft -= ChangeHearts;
            D.gameEvents.aboutToStartNewRound -= DisableAnimations;
        }

        protected override void OnGameStarted()
        {
            _animateHearts = true;

            gameObject.SetActive(true);
        }

        private void ChangeHearts()
        {
            // Example: with 3 lives left and 1 heart shown, two hearts are spawned at x = 1 and 2
            // heart widths.
            while (D.livesTracker.livesLeft > _currentHearts.Count)
            {
                SpawnHeart();
            }

            while (D.livesTracker.livesLeft < _currentHearts.Count)
            {
                RemoveHeart();
            }
        }

        private void SpawnHeart()
        {
            RectTransform instance = Instantiate(_lifePrefab, transform);

            // Counted before Add, so the new heart takes the next free slot.
            float x = _currentHearts.Count * _lifeWidth;
            instance.anchoredPosition = new Vector2(x, 0);

            if (_animateHearts)
            {
                GetFadeTween(instance)
                    .Reverse(true)
                    .Run(this);

                GetPosTween(instance)
                    .Reverse(true)
                    .Run(this);
            }

            _currentHearts.Add(instance);
        }

        private void RemoveHeart()
        {
            RectTransform heart = _currentHearts.Last();

            if (_animateHearts)
            {
                GetFadeTween(heart)
                    .Run(this);

                GetPosTween(heart)
                    .WithOnEndListener(() => { Destroy(heart.gameObject); })
                    .Run(this);
            }
            else
            {
                Destroy(heart.gameObject);
            }

            // Removed from the list while it may still be falling, so a heart spawned right after
            // takes the same slot.
            _currentHearts.Remove(heart);
        }

        private GraphicAlphaTween GetFadeTween(RectTransform heart)
        {
            return new GraphicAlphaTween()
                .WithTarget(heart.GetComponent<Image>())
                .From(1)
                .To(0)
                .InDuration(ANIMATION_TIME)
                .WithEasing(EasingMethods.EaseInQuad);
        }

        private AnchoredPosTween GetPosTween(RectTransform heart)
        {
            // From is read when the tween is built, so the fall starts wherever the heart sits.
            return new AnchoredPosTween()
                .WithTarget(heart)
                .From(heart.anchoredPosition)
                .To(heart.anchoredPosition.SetY(FALL_HEART_TARGET))
                .InDuration(ANIMATION_TIME)
                .WithEasing(EasingMethods.EaseInQuad);
        }
    }
}
