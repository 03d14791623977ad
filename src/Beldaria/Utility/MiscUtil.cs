using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Beldaria.Utility
{
    public static class MiscUtil
    {
        public static IEnumerable<T> GetAllEnumValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        // Safe off the main thread, unlike Application.isEditor: decided when compiling.
        public static bool ThreadSafeIsEditor()
        {
#if UNITY_EDITOR
            return true;
#else
            return false;
#endif
        }

        public static Color WithAlpha(Color color, float alpha)
        {
            return new Color(color.r, color.g, color.b, alpha);
        }

        // Wraps value into min..max-1, e.g. Wrap(3, 0, 3) is 0.
        public static int Wrap(int value, int min, int max)
        {
            var range = max - min;
            return ((value - min) % range + range) % range + min;
        }

        public static int RoundToNearest(int value, int nearest)
        {
            return Mathf.RoundToInt(value / (float) nearest) * nearest;
        }

        public static Vector3 FindClosestPointInList(Vector3 point, IEnumerable<Vector3> points)
        {
            return points.OrderBy(p => (p - point).sqrMagnitude).FirstOrDefault();
        }

        public static int FindIndexOfClosestPointInList(Vector3 point, IList<Vector3> points)
        {
            var closest = -1;
            var closestDistance = float.PositiveInfinity;
            for (var i = 0; i < points.Count; i++)
            {
                var distance = (points[i] - point).sqrMagnitude;
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closest = i;
                }
            }
            return closest;
        }

        public static Vector3 CalculateQuadraticBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2)
        {
            var u = 1f - t;
            return u * u * p0 + 2f * u * t * p1 + t * t * p2;
        }
    }
}
