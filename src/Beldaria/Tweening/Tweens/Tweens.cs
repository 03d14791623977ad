/*
 * Concrete tweens, each mapping an interpolation value t onto one property of its target. Most use
 * unclamped lerps, so an easing that overshoots carries the value past start or end.
 * CanvasGroupAlphaTween, GraphicAlphaTween and SpriteAlphaTween use Mathf.Lerp, which clamps t:
 * start 0, end 1 and t 1.2 give 1 rather than 1.2.
 */
using Beldaria.Utility;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace

namespace Beldaria.Tweening.Tweens
{
    public class ActionTween : BaseTween<ActionTween, System.Action<float>, float>
    {
        protected override void Update(System.Action<float> target, float start, float end, float t)
        {
            // The target is a callback that receives the interpolated float; start 10, end 20 and
            // t 0.25 pass 12.5.
            target.SafeInvoke(Mathf.LerpUnclamped(start, end, t));
        }
    }
    
    public class CanvasGroupAlphaTween : BaseTween<CanvasGroupAlphaTween, CanvasGroup, float>
    {
        protected override void Update(CanvasGroup target, float start, float end, float t)
        {
            target.alpha = Mathf.Lerp(start, end, t);
        }
    }
    
    public class PosTween : BaseTween<PosTween, Transform, Vector3>
    {
        protected override void Update(Transform target, Vector3 start, Vector3 end, float t)
        {
            // Writes world position, while LocalPosTween below writes position relative to the
            // parent.
            target.position = Vector3.LerpUnclamped(start, end, t);
        }
    }

    public class LocalPosTween : BaseTween<LocalPosTween, Transform, Vector3>
    {
        protected override void Update(Transform target, Vector3 start, Vector3 end, float t)
        {
            target.localPosition = Vector3.LerpUnclamped(start, end, t);
        }
    }
    
    public class RectTransformSizeDeltaTween : BaseTween<RectTransformSizeDeltaTween, RectTransform, Vector2>
    {
        protected override void Update(RectTransform target, Vector2 start, Vector2 end, float t)
        {
            target.sizeDelta = Vector2.LerpUnclamped(start, end, t);
        }
    }

    public class AnchoredPosTween : BaseTween<AnchoredPosTween, RectTransform, Vector2>
    {
        /// <summary>
        /// These are plain fields, not builders, so they are set on the instance directly; when an
        /// axis is ignored its setter is not called.
        /// </summary>
        public bool ignoreX;
        public bool ignoreY;
        protected override void Update(RectTransform target, Vector2 start, Vector2 end, float t)
        {
            var value = Vector2.LerpUnclamped(start, end, t);
            
            if (!ignoreX)
            {
                target.SetAnchoredPosX(value.x);
            }

            if (!ignoreY)
            {
                target.SetAnchoredPosY(value.y);
            }
        }
    }

    public class AnchorMinXTween : BaseTween<AnchorMinXTween, RectTransform, float>
    {
        protected override void Update(RectTransform target, float start, float end, float t)
        {
            var minX = Mathf.LerpUnclamped(start, end, t);
            // The width is read before either anchor changes, so both anchors slide by the same
            // amount: anchors 0.2 to 0.5 with minX 0.4 become 0.4 to 0.7.
            var width = (target.anchorMax - target.anchorMin).x;
            target.anchorMin = new Vector2(minX, target.anchorMin.y);
            target.anchorMax = new Vector2(minX + width, target.anchorMax.y);
        }
    }
    
    public class LocalRotationTween : BaseTween<LocalRotationTween, Transform, Quaternion>
    {
        protected override void Update(Transform target, Quaternion start, Quaternion end, float t)
        {
            target.localRotation = Quaternion.LerpUnclamped(start, end, t);
        }
    }
    
    public class LocalScaleTween : BaseTween<LocalScaleTween, Transform, Vector3>
    {
        protected override void Update(Transform target, Vector3 start, Vector3 end, float t)
        {
            target.localScale = Vector3.LerpUnclamped(start, end, t);
        }
    }
    
    public class GraphicColorTween : BaseTween<GraphicColorTween, Graphic, Color>
    {
        protected override void Update(Graphic target, Color start, Color end, float t)
        {
            target.color = Color.LerpUnclamped(start, end, t);
        }
    }
    
    public class GraphicAlphaTween : BaseTween<GraphicAlphaTween, Graphic, float>
    {
        protected override void Update(Graphic target, float start, float end, float t)
        {
            // Only alpha is interpolated; the RGB comes from the target's color at each frame, so
            // it follows any other change to the color.
            target.color = MiscUtil.WithAlpha(target.color, Mathf.Lerp(start, end, t));
        }
    }
    
    public class SpriteColorTween : BaseTween<SpriteColorTween, SpriteRenderer, Color>
    {
        protected override void Update(SpriteRenderer target, Color start, Color end, float t)
        {
            target.color = Color.LerpUnclamped(start, end, t);
        }
    }

    public class SpriteAlphaTween : BaseTween<SpriteAlphaTween, SpriteRenderer, float>
    {
        protected override void Update(SpriteRenderer target, float start, float end, float t)
        {
            // Clamped like GraphicAlphaTween, so the alpha stays between start and end.
            target.color = MiscUtil.WithAlpha(target.color, Mathf.Lerp(start, end, t));
        }
    }
}
