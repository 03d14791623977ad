/*
 * Highlights a sprite by fading in a halo object and tinting the sprite toward _highlightColor,
 * and reverses both to unhighlight. Both animations use BackAndForthTween with a 0.2 s duration.
 * Awake builds the tweens and snaps them to the unhighlighted state, and OnDisable snaps them back
 * again, so a disabled object keeps no half-faded halo. The tint is optional: without a
 * SpriteRenderer on this object, only the halo animates.
 */
using System.Collections;
using RenveVex.Tweening;
using Beldaria.Tweening.Tweens;
using UnityEngine;

namespace ProjectSwing
{
    public class ColorAndHaloHighlight : MonoBehaviour, IHighlightListener
    {
        private const float FADE_DURATION = 0.2f;
        
        [SerializeField]
        private Color _highlightColor;
        
        [SerializeField]
        private GameObject _haloGo;

        private Color _unhighlightColor;

        private SpriteRenderer _spriteRenderer;
        private BackAndForthTween _haloTween;
        private BackAndForthTween _colorTween;
        
        private void Awake()
        {
            _haloTween = new BackAndForthTween(new SpriteAlphaTween().WithTarget(_haloGo.GetComponent<SpriteRenderer>())
                .From(0).To(1)
                .InDuration(FADE_DURATION)
                .UsingTimeScale(), this);
            
            _spriteRenderer = GetComponent<SpriteRenderer>();

            if(_spriteRenderer != null)
            {
                // The start colour is the renderer's colour at Awake, so running backwards returns
                // to that colour.
                _colorTween = new BackAndForthTween(new SpriteColorTween().WithTarget(_spriteRenderer)
                    .From(_spriteRenderer.color).To(_highlightColor)
                    .InDuration(FADE_DURATION)
                    .UsingTimeScale(), this);
            }

            ImmediatelyUnhighlight();
        }

        private void OnDisable()
        {
            ImmediatelyUnhighlight();
        }

        private void ImmediatelyUnhighlight()
        {
            _haloTween.SnapToStart();
            
            if(_colorTween != null)
                _colorTween.SnapToStart();
            
            _haloGo.SetActive(false);
        }

        public void Highlight()
        {
            // Calls on a destroyed or inactive object are ignored; OnDisable has already left an
            // inactive object unhighlighted.
            if (!gameObject || !gameObject.activeInHierarchy)
                return;

            _haloGo.SetActive(true);
            _haloTween.RunForward();
            
            if(_colorTween != null)
                _colorTween.RunForward();
        }

        public void UnHighlight()
        {
            if (!gameObject || !gameObject.activeInHierarchy)
                return;
            
            // The halo has to stay active until its fade-out finishes, so its deactivation waits
            // in a coroutine.
            StartCoroutine(UnHighlightCoroutine());
        }

        private IEnumerator UnHighlightCoroutine()
        {
            if(_colorTween != null)
                _colorTween.RunBackwards();
            
            // Only the halo tween is awaited. The colour tween runs alongside it with the same
            // duration.
            yield return _haloTween.RunBackwards();
            _haloGo.SetActive(false);
        }
    }
}
