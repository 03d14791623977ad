/*
 * Ear-clipping triangulation of polygon points given in order, returning index triples into the
 * constructor's array. Triangulate first orders the indices counter-clockwise by the shoelace
 * SignedArea, then walks the remaining ring. It emits and removes each corner that IsEar accepts
 * and otherwise moves on. IsEar needs a left turn by Cross, with no reflex or flat vertex inside
 * the candidate triangle by IsInside and Side. Each triangle is written as a, c, b, the reverse of
 * the walk's order.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ProjectSwing.PolygonTool
{
    // Splits a simple polygon into triangles by ear clipping; the triangles wind clockwise.
    public class Triangulator
    {
        private readonly Vector2[] _points;

        public Triangulator(Vector2[] points)
        {
            _points = points;
        }

        public int[] Triangulate()
        {
            var triangles = new List<int>();
            int n = _points.Length;
            // Fewer than three points give an empty array.
            if (n < 3)
            {
                return triangles.ToArray();
            }

            // Walked counter-clockwise, so a convex corner has a positive cross product.
            var remaining = new List<int>(n);
            // The unit square (0,0),(1,0),(1,1),(0,1) has area +1, so its order stays. Listed the
            // other way the area is -1 and the indices are reversed. Zero area also reverses.
            bool counterClockwise = SignedArea() > 0;
            for (int i = 0; i < n; i++)
            {
                remaining.Add(counterClockwise ? i : n - 1 - i);
            }

            int current = 0;
            int failures = 0;
            while (remaining.Count > 3)
            {
                int count = remaining.Count;
                // Neighbours wrap around the ring: with current at 0 and five vertices left, a is
                // remaining[4].
                int a = remaining[(current + count - 1) % count];
                int b = remaining[current];
                int c = remaining[(current + 1) % count];

                // A full pass without an ear only happens on degenerate input: clip anyway so it ends.
                if (IsEar(a, b, c, remaining) || failures >= count)
                {
                    // A zero-area triangle is not emitted, but its middle vertex is still dropped.
                    if (Cross(a, b, c) != 0)
                    {
                        triangles.Add(a);
                        triangles.Add(c);
                        triangles.Add(b);
                    }
                    // Removing b leaves current on the old c; if b was last, the modulo below
                    // wraps current to 0.
                    remaining.RemoveAt(current);
                    failures = 0;
                }
                else
                {
                    current++;
                    failures++;
                }
                current %= remaining.Count;
            }

            // The last three vertices always form the final triangle, with no ear test or
            // zero-area check.
            triangles.Add(remaining[0]);
            triangles.Add(remaining[2]);
            triangles.Add(remaining[1]);
            return triangles.ToArray();
        }

        private float SignedArea()
        {
            float area = 0;
            for (int i = 0; i < _points.Length; i++)
            {
                Vector2 p = _points[i];
                Vector2 q = _points[(i + 1) % _points.Length];
                // Shoelace term; a positive total means counter-clockwise in y-up coordinates.
                area += p.x * q.y - q.x * p.y;
            }
            return area / 2f;
        }

        private float Cross(int a, int b, int c)
        {
            Vector2 ab = _points[b] - _points[a];
            Vector2 bc = _points[c] - _points[b];
            // Positive when a→b→c turns left, which is a convex corner in counter-clockwise order.
            return ab.x * bc.y - ab.y * bc.x;
        }

        private bool IsEar(int a, int b, int c, List<int> remaining)
        {
            if (Cross(a, b, c) <= 0)
            {
                return false;
            }

            // Only reflex or flat corners can reach into a convex corner's triangle.
            int count = remaining.Count;
            for (int i = 0; i < count; i++)
            {
                int p = remaining[i];
                if (p == a || p == b || p == c)
                {
                    continue;
                }
                int prev = remaining[(i + count - 1) % count];
                int next = remaining[(i + 1) % count];
                if (Cross(prev, p, next) <= 0 && IsInside(_points[p], _points[a], _points[b], _points[c]))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IsInside(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
        {
            // Points on an edge count as inside, so no ear is cut across a touching vertex.
            return Side(a, b, p) >= 0 && Side(b, c, p) >= 0 && Side(c, a, p) >= 0;
        }

        /// <summary>
        /// Positive when p lies left of from→to. IsInside needs a, b, c counter-clockwise, which
        /// IsEar's Cross check ensures.
        /// </summary>
        private static float Side(Vector2 from, Vector2 to, Vector2 p)
        {
            return (to.x - from.x) * (p.y - from.y) - (to.y - from.y) * (p.x - from.x);
        }
    }
}
