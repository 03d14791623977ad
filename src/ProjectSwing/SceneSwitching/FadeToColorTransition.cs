/*
 * Scene transition that fades a full-screen image of the given color to opaque over the given
 * duration, then back to transparent. The canvas is loaded from Resources on first use and kept
 * across scene loads in a static field. Every instance shares that field, so each new instance
 * recolours the same image.
 */
using Beldaria.Tweening.Tweens;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace ProjectSwing.SceneSwitching
{
    public class FadeToColorTransition : ISceneSwitchingTransition
    {
        private const string PREFAB_PATH = "Transitions/FadeToColorCanvas";
        private static Image Image; //STATIC! Be careful with scene changes!
         
        private GraphicAlphaTween _tween;

        public FadeToColorTransition(Color color, float duration)
        {
            if (Image == null) { //First use of static field
                var resource = Resources.Load(PREFAB_PATH);
                var fadeTransition = (GameObject)UnityEngine.Object.Instantiate(resource);
                Image = fadeTransition.GetComponentInChildren<Image>();
                UnityEngine.Object.DontDestroyOnLoad(fadeTransition.gameObject);
            }

            Image.color = color;
            _tween = new GraphicAlphaTween().From(0f).To(1f).InDuration(duration).WithTarget(Image).CapDeltaTime();
        }

        public IEnumerator ObscureScreen()
        {
            yield return _tween.Run();
        }

        public IEnumerator FinishTransition()
        {
            yield return _tween.Reverse(false).Run();
        }
    }
}
