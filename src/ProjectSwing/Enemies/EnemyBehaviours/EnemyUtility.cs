/*
 * Static helpers for enemy movement: layer lookups, a test of whether a path is blocked by
 * anything on the Default layer, and a check for any registered enemy inside the camera's vertical
 * bounds. The path test casts three parallel lines, one through the centre and one offset by width
 * to each side along the source's right, so a body of that half-width can pass.
 */
using System.Linq;
using ProjectSwing.CameraControl;
using UnityEngine;

namespace ProjectSwing.Enemies.EnemyBehaviours
{
    public static class EnemyUtility
    {
        /// <summary>
        /// NameToLayer gives a layer index rather than a bit mask, so this value is meant for
        /// setting an object's layer, as with SetLayerRecursively, not for a cast mask.
        /// </summary>
        public static LayerMask enemyLayer
        {
            get { return LayerMask.NameToLayer("Enemy"); }
        }

        public static LayerMask enemyCollideLayer
        {
            get { return LayerMask.NameToLayer("EnemyCollide"); }
        }

        /// <summary>
        /// Short-circuits, so the centre line is cast only when both side lines are clear.
        /// </summary>
        public static bool IsClearPathToTarget(Transform source, Vector3 target, float width)
        {
            return !HitRight(source, target, width)
                   && !HitLeft(source, target, width)
                   && !HitCenter(source, target);
        }

        public static bool HitRight(Transform source, Vector3 target, float width)
        {
            return CheckIfHit(source.position + source.right * width, target + source.right * width);
        }

        public static bool HitLeft(Transform source, Vector3 target, float width)
        {
            return CheckIfHit(source.position - source.right * width, target - source.right * width);
        }

        public static bool HitCenter(Transform source, Vector3 target)
        {
            return CheckIfHit(source.position, target);
        }

        private static bool CheckIfHit(Vector3 startPos, Vector3 endPos)
        {
            // The mask is looked up on first use and cached in the nullable field.
            _defaultLayerMask ??= LayerMask.GetMask("Default");
            return Physics2D.Linecast(startPos, endPos, _defaultLayerMask.Value).collider;
        }

        private static LayerMask? _defaultLayerMask;

        /// <summary>
        /// Only enemies registered through AvoidOtherEnemies are counted.
        /// </summary>
        public static bool AnEnemyIsOnScreen()
        {
            return AvoidOtherEnemies.allEnemies.Any(e => CameraUtility.IsWithinTopAndBottomCamBounds(e.position));
        }
    }
}
