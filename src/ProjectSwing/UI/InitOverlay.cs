/*
 * Covers the screen at startup and fades the cover away. The constructor keeps it active initially
 * only while D.didInit is false. At init it waits five frames, then tweens the CanvasGroup alpha
 * from 1 to 0 over half a second with capped delta time, and deactivates the object when the tween
 * ends.
 */
using System.Collections;
using Beldaria.Tweening.Tweens;
using UnityEngine;

namespace ProjectSwing.UI
{
    public class InitOverlay : UIModule
    {
        [SerializeField] private CanvasGroup _fadeGroup;

        public InitOverlay()
        {
            if (!D.didInit)
            {
                KeepActiveInitially();
            }
        }

        protected override void OnInitModule()
        {
            StartCoroutine(FadeOut());
        }

        private IEnumerator FadeOut()
        {
            for (int i = 0; i < 5; i++)
            {
                yield return null;
            }

            new CanvasGroupAlphaTween().From(1)
                                       .To(0)
                                       .WithTarget(_fadeGroup)
                                       .WithOnEndListener(() => 
                                       {
                                           gameObject.SetActive(false);
                                       })
                                       .InDuration(0.5f)
                                       .CapDeltaTime()
                                       .Run(this);
        }
    }
}
