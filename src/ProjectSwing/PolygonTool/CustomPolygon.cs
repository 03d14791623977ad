/*
 * Builds an editable 2D polygon from an ordered, closed loop of nodes, where any node can be
 * smooth and carry two Bezier handles. Each editing method changes the node array and then calls
 * GenerateMesh. GenerateMesh samples the outline through GetSmoothPositions and triangulates it
 * into the mesh. When the components exist, it also draws an offset outline on a LineRenderer and
 * sets a coarser PolygonCollider2D path. The last node wraps to the first, and the curve between
 * two nodes depends on whether either of them is smooth.
 */
using Beldaria;
using Beldaria.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ProjectSwing.PolygonTool
{
    public class CustomPolygon : CustomMeshBase
    {
        /// <summary>
        /// Distance, in local units, that the LineRenderer outline is pushed from the filled edge
        /// along the averaged edge normal.
        /// </summary>
        [SerializeField]
        private float edgeOffset = 0.5f;
        /// <summary>
        /// Sampling density for curved edges of the rendered outline and mesh: a curved edge gets
        /// points at t = 1/detail, 2/detail and so on below 1.
        /// </summary>
        [SerializeField]
        private int smoothDetail = 15;
        /// <summary>
        /// Separate, usually coarser sampling density used only for the collider path.
        /// </summary>
        [SerializeField]
        private int colliderDetail = 8;

        /// <summary>
        /// The default shape is a triangle of three sharp nodes, each 20 units from the local
        /// origin.
        /// </summary>
        public Node[] nodes = new Node[] {
            new Node() { position = Vector3.left * 20 },
            new Node() { position = Vector3.up * 20 },
            new Node() { position = Vector3.right * 20 },
        };

        private void OnValidate()
        {
            // The clamp keeps the step 1/detail at 0.5 or less. A negative detail would give a
            // negative step, and the t loop in GetSmoothPositions would never reach 1.
            smoothDetail = Mathf.Max(2, smoothDetail);
            colliderDetail = Mathf.Max(2, colliderDetail);
        }

        /// <summary>
        /// Mirroring flips the loop's winding direction, so the array is reversed afterwards to
        /// restore the original direction.
        /// </summary>
        public void MirrorOnY()
        {
            var nodesCpy = nodes.ToArray();
            nodes = nodesCpy.Select(MirrorNodeOnY).ToArray();
            nodes = nodes.Reverse().ToArray();
        }

        /// <summary>
        /// The handles are swapped as well as mirrored. After the array is reversed, the handle
        /// that shaped the curve arriving at a node now shapes the curve leaving it.
        /// </summary>
        private Node MirrorNodeOnY(Node node)
        {
            return new Node()
            {
                position = node.position.SetX(-node.position.x),
                smooth = node.smooth,
                smoothHandle2 = node.smoothHandle1.SetX(-node.smoothHandle1.x),
                smoothHandle1 = node.smoothHandle2.SetX(-node.smoothHandle2.x),
            };
        }

        /// <summary>
        /// GetSmoothPositions never reads a sharp node's handles, so they are left as they are.
        /// </summary>
        public void UnsmoothNode(int index)
        {
            nodes[index].smooth = false;
            GenerateMesh();
        }

        /// <summary>
        /// Both handles go 0.4 units either side of the node, perpendicular to the line from the
        /// local origin to the node. Cross(forward, v) is (-v.y, v.x, 0), so a node at (20,0,0)
        /// gets handles at (20,0.4,0) and (20,-0.4,0). A node at the origin gets a zero axis, and
        /// both handles land on the node itself.
        /// </summary>
        public void SmoothNode(int index)
        {
            var node = nodes[index];
            node.smooth = true;

            // Node positions are local, so the object's origin is the local zero.
            Vector3 outwards = node.position;
            Vector3 axis = Vector3.Cross(Vector3.forward, outwards);
            axis.z = 0;

            node.smoothHandle1 = node.position + axis.normalized * 0.4f;
            node.smoothHandle2 = node.position - axis.normalized * 0.4f;

            GenerateMesh();
        }

        /// <summary>
        /// The new sharp node is inserted before the node currently at index. An index equal to the
        /// array length appends it, which closes the loop back to node 0.
        /// </summary>
        public void AddNode(Vector3 position, int index)
        {
            var list = nodes.ToList();

            var newNode = new Node() { position = position };
            list.Insert(index, newNode);

            nodes = list.ToArray();
            GenerateMesh();
        }

        /// <summary>
        /// Removal is skipped when fewer than three nodes exist, so a polygon can be reduced to two
        /// nodes but not below that.
        /// </summary>
        public void RemoveNode(int index)
        {
            if(nodes.Length < 3)
                return;
            else if(index >= nodes.Length)
            {
                return;
            }

            var list = nodes.ToList();
            list.RemoveAt(index);

            nodes = list.ToArray();
            GenerateMesh();
        }

        public override void GenerateMesh()
        {
            // In play mode this returns at once and leaves the mesh, outline and collider as they
            // were.
            if (Application.isPlaying)
                return;
            
            // With no mesh, no nodes or a single node, _mesh is replaced by a new empty mesh and
            // nothing else is built. A null _mesh therefore only gets a mesh to fill on this call,
            // not any content.
            if (_mesh == null || nodes == null || nodes.Length <= 1)
            {
                _mesh = new Mesh();
                return;
            }
            // The same sampled outline feeds the line, the vertices and the UVs, so all three
            // share point count and order.
            Vector3[] filledPolygon = GetSmoothPositions();

            var lineRenderer = GetComponent<LineRenderer>();

            if (lineRenderer != null)
            {
                lineRenderer.loop = true;
                lineRenderer.useWorldSpace = false;
                lineRenderer.positionCount = filledPolygon.Length;

                // Entry i is the normal of the edge arriving at point i, found by crossing the
                // world-space edge vector with forward. Point 0 uses the wrap-around edge from the
                // last point.
                var tangents = new Vector3[filledPolygon.Length];
                for (int i = 0; i < filledPolygon.Length; i++)
                {
                    var point = transform.TransformPoint(filledPolygon[i]);
                    var lastPoint = transform.TransformPoint((i == 0 ? filledPolygon[filledPolygon.Length - 1] : filledPolygon[i - 1]));

                    var tangent = point - lastPoint;
                    tangents[i] = Vector3.Cross(tangent, Vector3.forward);
                }

                var extrudedPositions = new Vector3[filledPolygon.Length];
                for (int i = 0; i < filledPolygon.Length; i++)
                {
                    // Point i averages the normal of its incoming edge (tangents[i]) with the
                    // normal of its outgoing edge (tangents[i+1], wrapping to 0), which gives a
                    // corner direction between the two. That direction is moved back to local
                    // space and normalized before it is scaled by edgeOffset.
                    var thisTangent = (i == tangents.Length - 1 ? tangents[0] : tangents[i + 1]);
                    var nextTangent = tangents[i];

                    var avgTangent = (nextTangent + thisTangent) / 2f;
                    var dir = transform.InverseTransformVector(avgTangent).normalized;
                    // The extra -0.01 z takes the outline off the plane of the filled mesh.
                    extrudedPositions[i] = filledPolygon[i] + dir * edgeOffset + Vector3.back * 0.01f;
                }

                lineRenderer.SetPositions(extrudedPositions);
            }
            // Use the triangulator to get indices for creating triangles
            var polygonPoints = filledPolygon.Select(p => (Vector2)p).ToArray();

            var col = GetComponent<PolygonCollider2D>();
            if (col != null)
            {
                // The collider uses colliderDetail instead of smoothDetail. Straight edges between
                // two sharp nodes add no points at either density.
                var colPos = GetSmoothPositions(colliderDetail);
                col.SetPath(0, colPos.Select(p => (Vector2)p).ToArray());
            }

            // Triangulation works only on x and y, while the vertices below keep each point's full
            // Vector3.
            var tr = new Triangulator(polygonPoints);
            var indices = tr.Triangulate();

            // Create the Vector3 vertices
            Vector3[] vertices = new Vector3[polygonPoints.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                vertices[i] = filledPolygon[i];
            }

            // Set up game object with mesh;
            Vector2[] uvs = new Vector2[vertices.Length];
            for (int i = 0; i < vertices.Length; i++)
            {
                // UVs are local x,y times 0.1, so a texture repeats every 10 local units whatever
                // the polygon's size.
                uvs[i] = polygonPoints[i] * 0.1f;
            }

            // Clearing the triangles first stops the old index list from pointing past the end of
            // a new, shorter vertex array while the vertices are assigned.
            _mesh.triangles = null;
            _mesh.vertices = vertices;
            _mesh.triangles = indices;// Mesh vertices must be set before triangles
            _mesh.uv = uvs;
            _mesh.RecalculateNormals();
            _mesh.RecalculateBounds();
        }

        public Vector3[] GetSmoothPositions()
        {
            return GetSmoothPositions(smoothDetail);
        }

        /// <summary>
        /// The method walks the nodes as a closed loop and adds each node position, followed by
        /// interior samples of the curve to the next node. Two sharp ends give a straight edge with
        /// no samples. If exactly one end is smooth, a quadratic Bezier uses that end's handle. If
        /// both ends are smooth, a cubic Bezier uses the leaving handle of one and the arriving
        /// handle of the other. The end point of each edge is not added here, because it starts the
        /// next edge.
        /// </summary>
        public Vector3[] GetSmoothPositions(int detail)
        {
            var pos = new List<Vector3>();
            for (int i = 0; i < nodes.Length; i++)
            {
                var node = nodes[i];
                var nextNode = i == nodes.Length - 1 ? nodes[0] : nodes[i + 1];

                bool nextSmooth = nextNode.smooth;
                bool thisSmooth = node.smooth;

                pos.Add(node.position);

                if (!nextSmooth && !thisSmooth)
                    continue;

                float step = 1 / (float)detail;
                for (float t = step; t < 1; t += step)
                {
                    Vector3 newPoint;

                    if (!thisSmooth) //Just acting like we added a new node
                        newPoint = MiscUtil.CalculateQuadraticBezierPoint(t, node.position, nextNode.smoothHandle1, nextNode.position);
                    else if (!nextSmooth)
                        newPoint = MiscUtil.CalculateQuadraticBezierPoint(t, node.position, node.smoothHandle2, nextNode.position);
                    else
                        newPoint = CalculateCubicBezierPoint(t, node.position, node.smoothHandle2, nextNode.smoothHandle1, nextNode.position);

                    pos.Add(newPoint);
                }
            }


            return pos.ToArray();
        }

        /// <summary>
        /// This is the cubic Bernstein form: t=0 gives p0 and t=1 gives p3, while p1 and p2 pull
        /// the curve without lying on it. At t=0.5 the weights are 1/8, 3/8, 3/8, 1/8.
        /// </summary>
        private Vector3 CalculateCubicBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3)
        {
            float u = 1 - t;
            float tt = t * t;
            float uu = u * u;
            float uuu = uu * u;
            float ttt = tt * t;

            Vector3 p = uuu * p0;
            p += 3 * uu * t * p1;
            p += 3 * u * tt * p2;
            p += ttt * p3;

            return p;
        }


        /// <summary>
        /// smoothHandle1 shapes the curve arriving at the node and smoothHandle2 the curve leaving
        /// it. Both are in the same local space as position.
        /// </summary>
        [Serializable]
        public class Node
        {
            public Vector3 position;
            public bool smooth;
            public Vector3 smoothHandle1;
            public Vector3 smoothHandle2;
        }
    }
}
