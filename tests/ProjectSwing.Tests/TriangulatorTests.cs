/*
 * Runs the Triangulator on one L-shaped hexagon in both windings and checks the index count, the
 * winding of each triangle and the summed area.
 */
using System.Linq;
using ProjectSwing.PolygonTool;
using UnityEngine;
using Xunit;

namespace ProjectSwing.Tests
{
    public class TriangulatorTests
    {
        // A concave polygon (an L, counter-clockwise and reversed) becomes n - 2 clockwise triangles covering its area.
        [Fact]
        public void EarClippingCoversAConcavePolygonWithClockwiseTriangles()
        {
            // The L is a 4×1 bar plus a 1×2 upright, area 6.
            var l = new[] { new Vector2(0, 0), new Vector2(4, 0), new Vector2(4, 1), new Vector2(1, 1), new Vector2(1, 3), new Vector2(0, 3) };
            foreach (var points in new[] { l, l.Reverse().ToArray() })
            {
                var indices = new Triangulator(points).Triangulate();
                Assert.Equal(3 * (points.Length - 2), indices.Length);
                float area = 0;
                for (int i = 0; i < indices.Length; i += 3)
                {
                    Vector2 a = points[indices[i]], b = points[indices[i + 1]], c = points[indices[i + 2]];
                    // The z of (b−a)×(c−a); it is negative for clockwise order with y up, and its
                    // half is the triangle's area.
                    float cross = (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x);
                    Assert.True(cross < 0, "a triangle winds counter-clockwise");
                    area -= cross / 2;
                }
                // Checked to 3 decimal places.
                Assert.Equal(6f, area, 3);
            }
        }
    }
}
