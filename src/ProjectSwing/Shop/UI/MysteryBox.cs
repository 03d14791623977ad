/*
 * Drives the mystery box reveal. AssignCosmetic puts the prize into the character or ship preview,
 * and SetCounterValue shows a random starting number. Open plays a coroutine that counts down to
 * zero, squashes the box and removes its glass, then spawns smoke, flashes the screen and tweens
 * the previews outward.
 */
using System.Collections;
using Beldaria.Audio;
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using static Beldaria.Utility.Easing;
using ProjectSwing.Gifts.UI;
using ProjectSwing.Shop.Backend;
using ProjectSwing.UI;
using UnityEngine;

namespace ProjectSwing.Shop.UI
{
    public class MysteryBox : MonoBehaviour
    {
        [SerializeField] private CosmeticPreview    _cosmeticShipPreview;
        [SerializeField] private CosmeticPreview    _cosmeticCharacterPreview;
        [SerializeField] private GameObject         _glass;
        [SerializeField] private ParticleSystem     _smokeParticles;
        [SerializeField] private CountingText       _countingText;
        [SerializeField] private float              _countingDuration = 1;
        private LocalScaleTween                     _previewScaleTween;

        public void AssignCosmetic(ICosmeticProduct cosmetic)
        {
            // Any product that is not a CharacterProduct goes to the ship preview.
            if (cosmetic is CharacterProduct)
            {
                _cosmeticCharacterPreview.Setup(cosmetic);
            }
            else
            {
                _cosmeticShipPreview.Setup(cosmetic);
            }
        }

        public void SetCounterValue()
        {
            // The int overload excludes its upper bound, so the starting value lies from 20 to 98.
            _countingText.SetValue(Random.Range(20, 99));
        }

        public Coroutine Open()
        {
            return StartCoroutine(OpenCoroutine());
        }

        private IEnumerator OpenCoroutine()
        {
            OpenableBehaviour openable = GetComponent<OpenableBehaviour>();
            
            _countingText.CountTo(0, _countingDuration);
            // Times the squash to end as the count does: a 1 second count with a 0.3 second squash
            // waits 0.7 seconds first. Realtime waits keep running when the time scale is zero.
            yield return new WaitForSecondsRealtime(_countingDuration - openable.squashDuration);
            
            Sounds.MysteryBoxOpen.Play();
            yield return openable.Squash();

            Destroy(_glass.gameObject);

            // Spawned under the parent rather than the box itself, and destroyed after 4 seconds.
            ParticleSystem smoke = Instantiate(_smokeParticles, transform.position, Quaternion.identity, transform.parent);
            Destroy(smoke.gameObject, 4);

            D.whiteFlash.Flash();
            // The tweens are started but not awaited, so the coroutine ends as they begin. Both
            // previews grow to 1.3 times their scale over 0.8 seconds, and only the ship preview
            // also rises 2 units.
            CreatePreviewScaleTween(_cosmeticCharacterPreview.transform).Run(this);
            CreatePreviewScaleTween(_cosmeticShipPreview.transform).Run(this);
            CreatePreviewMoveTween(_cosmeticShipPreview.transform).Run(this);
        }
        
        private LocalScaleTween CreatePreviewScaleTween(Transform target)
        {
            return new LocalScaleTween()
                .WithTarget(target)
                .From(target.localScale)
                .To(target.localScale * 1.3f)
                .WithEasing(Easing.EaseOutBack)
                .InDuration(0.8f)
                .CapDeltaTime();    
        }

        private LocalPosTween CreatePreviewMoveTween(Transform target)
        {
            return new LocalPosTween()
                .WithTarget(target)
                .From(target.localPosition)
                .To(target.localPosition + Vector3.up * 2)
                .WithEasing(Easing.EaseOutBack)
                .InDuration(0.8f)
                .CapDeltaTime();
        }
    }
}
