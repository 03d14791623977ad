/*
 * Builds a row of triangular spikes along an outline: the world-space smoothed points of a parent
 * CustomPolygon, or else the segment from start to end. The densified outline is walked from the
 * point nearest start to the point nearest end, adding a spikeWidth-wide triangle wherever the
 * next point is far enough away. The triangles fill the mesh and the EdgeCollider2D, and then
 * start and end snap onto the outline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Beldaria.Utility;
using UnityEngine;
using ProjectSwing.PolygonTool;

namespace ProjectSwing.Spikes
{
	public class SpikeStrip : CustomMeshBase
	{
		public Vector3 start = Vector3.left;
		public Vector3 end = Vector3.right;
		[SerializeField] private float padding;
		[SerializeField] private float spikeWidth = 1f;
		[SerializeField] private float spikeHeight = 1.5f;
		[SerializeField] private float offset;

		private const float MAX_DIST_BETWEEN_POINTS = 0.5f;

		public void MirrorOnY()
		{
			// Swaps the ends while negating x, so start (-1,0) and end (2,0) become (-2,0) and
			// (1,0), mirroring across local x = 0 and keeping their left-right order.
			var start = this.start;
			this.start = this.end.SetX(-this.end.x);
			this.end = start.SetX(-start.x);
		}

		public override void GenerateMesh()
		{
			var polygon = GetComponentInParent<CustomPolygon>();
			Vector2[] points;
			if (polygon != null)
			{
				points = polygon.GetSmoothPositions().Select(point => polygon.transform.TransformPoint(point)).Select(point => (Vector2)point).ToArray();
			}
			else
			{
				points = new[] { (Vector2)transform.TransformPoint(start), (Vector2)transform.TransformPoint(end) };
			}

			List<Vector2> positions = new List<Vector2>();
			// Add lots of points to the array of positions if the distance between points is too long
			for (int i = 0; i < points.Length; i++)
			{
				Vector2 p1 = points[i];
				Vector2 p2 = points[(i + 1) % points.Length];
				var dist = Vector2.Distance(p1, p2);
				int numInterpolations = (int)(dist / MAX_DIST_BETWEEN_POINTS);
				if (numInterpolations == 0)
				{
					positions.Add(p1);
					continue;
				}

				// A segment 1.2 long gives floor(1.2/0.5) = 2 interpolations, so step is 1/3 and t
				// = 0, 1/3 and 2/3 are added.
				var step = 1 / ((float)numInterpolations + 1);
				var lerpStep = 0f;
				while (lerpStep < 1f)
				{
					var lerpPoint = Vector3.Lerp(p1, p2, lerpStep);
					positions.Add(lerpPoint);
					lerpStep += step;
				}
			}
			points = positions.ToArray();

			var pointOnPolygon = VectorUtil.GetClosestPos(transform.TransformPoint(start), points);
			var pointOnPolygonIndex = Array.IndexOf(points, pointOnPolygon);
			var endOnPolygon = VectorUtil.GetClosestPos(transform.TransformPoint(end), points);
			var endOnPolygonIndex = Array.IndexOf(points, endOnPolygon);

			if (pointOnPolygonIndex == -1 || endOnPolygonIndex == -1)
			{
				Debug.LogError("Could not find index of positions in array");
				return;
			}

			// Generate 3 points for each spike
			var newVertices = new List<Vector3>();
			var newUv = new List<Vector2>();
			var newTriangles = new List<int>();

			Vector2 p = pointOnPolygon;
			// Wraps past the array end; when both ends land on the same point no spikes are made.
			for (int i = pointOnPolygonIndex; i != endOnPolygonIndex; i = (i + 1) % points.Length)
			{
				var nextPoint = points[(i + 1) % points.Length];
				var nextDir = (nextPoint - p).normalized;

				// p only moves when a spike is placed, so short hops are skipped until a later
				// point lies more than spikeWidth from p.
				if (Vector2.Distance(p, nextPoint) > this.spikeWidth)
				{
					// Add a new spike
					Vector2 spikeEnd = p + nextDir * this.spikeWidth;
					// Cross(forward, d) turns d 90 degrees counterclockwise: direction (1,0) gives
					// normal (0,1), so spikes point to the left of travel.
					Vector2 nrm = ((Vector2)Vector3.Cross(Vector3.forward, spikeEnd - p)).normalized;
					var spikeMiddle = (p + spikeEnd) / 2f;

					Vector2 offsetVec = nrm * this.offset;

					newTriangles.Add(newVertices.Count);
					newTriangles.Add(newVertices.Count + 1);
					newTriangles.Add(newVertices.Count + 2);

					newUv.Add(new Vector2(0, 0));
					newUv.Add(new Vector2(0.5f, 1));
					newUv.Add(new Vector2(1, 0));

					newVertices.Add(p + offsetVec);
					newVertices.Add(spikeMiddle + nrm.normalized * this.spikeHeight + offsetVec);
					newVertices.Add(spikeEnd + offsetVec);

					p = spikeEnd + nextDir * padding;
				}
			}

			// Clearing triangles first keeps the old indices from referring past a shorter new
			// vertex array.
			_mesh.triangles = null;
			var localVertices = newVertices.Select(v =>
			{
				var nv = transform.InverseTransformPoint(v);
				nv.z = 0;
				return nv;
			}).ToArray();
			_mesh.vertices = localVertices;
			_mesh.triangles = newTriangles.ToArray();
			_mesh.uv = newUv.ToArray();
			_mesh.RecalculateNormals();
			_mesh.RecalculateBounds();

			// Set collider
			var col = GetComponent<EdgeCollider2D>();
			if (col != null && localVertices.Length > 0)
			{
				col.points = localVertices.Select(v => (Vector2)v).ToArray();
			}

			// Move the start and end to the polygon surface
			start = transform.InverseTransformPoint(VectorUtil.GetNearestPointOnPolygon(transform.TransformPoint(start), points));
			end = transform.InverseTransformPoint(VectorUtil.GetNearestPointOnPolygon(transform.TransformPoint(end), points));
		}
	}
}
