/*
 * Keeps a static registry of every enabled ConnectionPoint and answers nearest-point queries
 * against it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ProjectSwing
{
    public class ConnectionPoint : MonoBehaviour
    {
        private static readonly List<ConnectionPoint> points = new List<ConnectionPoint>();

        /// <summary>
        /// Scans every registered point and keeps the closest one. It returns null when no point is
        /// enabled or when the closest is farther than maxDist; for example, a nearest distance of
        /// 3.2 with maxDist 3 gives null.
        /// </summary>
        public static ConnectionPoint GetNearest(Vector3 position, float maxDist)
        {
            var nearest = float.PositiveInfinity;
            ConnectionPoint best = null;
            foreach (var point in points)
            {
                var distance = Vector3.Distance(point.transform.position, position);
                if (distance < nearest)
                {
                    nearest = distance;
                    best = point;
                }
            }

            return nearest > maxDist ? null : best;
        }

        private void OnEnable() => points.Add(this);

        private void OnDisable() => points.Remove(this);
    }
}
