/*
 * Nearest-point searches in 2D that compare squared distances, which order the same as true
 * distances without a square root. On a tie, the earlier candidate stays.
 */
using UnityEngine;

namespace Beldaria.Utility
{
    public static class VectorUtil
    {
        // The element of points nearest to pos.
        public static Vector2 GetClosestPos(Vector2 pos, Vector2[] points)
        {
            // With no points, pos itself comes back.
            var closest = pos;
            var closestDistance = float.PositiveInfinity;
            foreach (var point in points)
            {
                var distance = (point - pos).sqrMagnitude;
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closest = point;
                }
            }
            return closest;
        }

        // The point on the outline of the closed polygon nearest to pos.
        public static Vector2 GetNearestPointOnPolygon(Vector2 pos, Vector2[] polygon)
        {
            var nearest = pos;
            var nearestDistance = float.PositiveInfinity;
            for (var i = 0; i < polygon.Length; i++)
            {
                var a = polygon[i];
                // The modulo closes the outline: the last vertex connects back to the first.
                var edge = polygon[(i + 1) % polygon.Length] - a;
                // The projection is clamped to the segment. E.g. pos (2, 3) on edge (0, 0)-(4, 0)
                // gives t = 8 / 16 = 0.5 and point (2, 0). A zero-length edge uses its vertex.
                var t = edge.sqrMagnitude > 0f ? Mathf.Clamp01(Vector2.Dot(pos - a, edge) / edge.sqrMagnitude) : 0f;
                var point = a + edge * t;
                var distance = (point - pos).sqrMagnitude;
                if (distance < nearestDistance)
                {
                    nearestDistance = distance;
                    nearest = point;
                }
            }
            return nearest;
        }
    }
}
