/*
 * Scene transition that fades in a full-screen image while sliding a logo in from the left, then
 * fades the image out and hides both. The canvas prefab is loaded from Resources on first use,
 * kept across scene loads and shared by all instances through a static field. Each instance builds
 * its own tweens against that same image and logo. ObscureScreen limits UI hits to the canvas and
 * FinishTransition allows all objects again, so the two must run as a pair.
 */
using Beldaria.Tweening.Tweens;
using Beldaria.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ProjectSwing.SceneSwitching
{
    public class FadeAndMoveLogoTransition : ISceneSwitchingTransition
    {
        private const string PREFAB_PATH = "Transitions/FadeAndMoveLogoTransition";
        private static FadeAndMoveLogoTransitionCanvas Canvas; //STATIC! Be careful with scene changes!

        private readonly GraphicAlphaTween _fadeTween;
        private readonly AnchoredPosTween _logoTween;

        public FadeAndMoveLogoTransition()
        {
            if (Canvas == null) { //First use of static field
                var resource = Resources.Load(PREFAB_PATH);
                var logoCanvas = (GameObject)UnityEngine.Object.Instantiate(resource);
                Canvas = logoCanvas.GetComponent<FadeAndMoveLogoTransitionCanvas>();
                UnityEngine.Object.DontDestroyOnLoad(Canvas.gameObject);
            }

            _fadeTween = new GraphicAlphaTween()
                .From(0f).To(1f)
                .InDuration(0.5f)
                .WithTarget(Canvas.image)
                .WithEasing(Easing.EaseOutQuad)
                .CapDeltaTime();

            // The logo starts at its resting anchored position shifted left by the full canvas
            // width.
            _logoTween = new AnchoredPosTween()
                .From(Canvas.logo.anchoredPosition + Vector2.left * Canvas.GetComponent<RectTransform>().rect.width)
                .To(Canvas.logo.anchoredPosition)
                .InDuration(0.5f)
                .WithTarget(Canvas.logo)
                .WithEasing(Easing.EaseOutQuad)
                .CapDeltaTime();

            _logoTween.SnapToStart();
            _fadeTween.SnapToStart();
        }

        public IEnumerator ObscureScreen()
        {
            //Just in case.
            UI.ExtendedGraphicRaycaster.OnlyAllowHittingObject(Canvas.gameObject);

            Canvas.image.gameObject.SetActive(true);
            Canvas.logo.gameObject.SetActive(true);

            var fadeCoroutine = _fadeTween.Run();
            var logoCoroutine = _logoTween.Run();

            // Both Run calls are made before either result is yielded.
            yield return fadeCoroutine;
            yield return logoCoroutine;
        }

        public IEnumerator FinishTransition()
        {
            // Only a reversed copy of the fade is played. The logo is not moved back and is simply
            // deactivated afterwards.
            yield return _fadeTween.Clone().Reverse(false).Run();

            Canvas.logo.gameObject.SetActive(false);
            Canvas.image.gameObject.SetActive(false);

            UI.ExtendedGraphicRaycaster.AllowHittingAllObjects();
        }
    }
}
