// Stand-in for the Unity engine: 2D physics without a solver (bodies, colliders and joints hold values; Linecast by collider bounds).
using System;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public static class Physics2D
    {
        public static bool autoSimulation = true;

        /// <summary>
        /// Always returns false and advances nothing, whereas Unity's Simulate steps the physics
        /// world by the given time.
        /// </summary>
        public static bool Simulate(float step) => false;

        /// <summary>
        /// The default mask of -1 includes every layer, Ignore Raycast too, while Unity's Linecast
        /// defaults to a mask that leaves that layer out.
        /// </summary>
        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = -1)
        {
            var hit = new RaycastHit2D();
            float best = float.MaxValue;
            Vector2 dir = end - start;
            foreach (var collider in Object.FindObjectsOfType<Collider2D>())
            {
                if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0)
                {
                    continue;
                }
                collider.GetWorldBounds(out Vector2 min, out Vector2 max);
                if (SegmentHitsBox(start, dir, min, max, out float t) && t < best)
                {
                    best = t;
                    hit = new RaycastHit2D(collider, start + dir * t);
                }
            }
            return hit;
        }

        private static bool SegmentHitsBox(Vector2 start, Vector2 dir, Vector2 min, Vector2 max, out float tEnter)
        {
            tEnter = 0f;
            float tExit = 1f;
            for (int axis = 0; axis < 2; axis++)
            {
                float s = axis == 0 ? start.x : start.y;
                float d = axis == 0 ? dir.x : dir.y;
                float lo = axis == 0 ? min.x : min.y;
                float hi = axis == 0 ? max.x : max.y;
                if (Math.Abs(d) < 1e-12f)
                {
                    if (s < lo || s > hi)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - s) / d;
                float t2 = (hi - s) / d;
                tEnter = Math.Max(tEnter, Math.Min(t1, t2));
                tExit = Math.Min(tExit, Math.Max(t1, t2));
                if (tEnter > tExit)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Holds only the collider and hit point, while Unity's RaycastHit2D also gives normal,
    /// distance and fraction and converts to bool, which this stub doesn't.
    /// </summary>
    public struct RaycastHit2D
    {
        public RaycastHit2D(Collider2D collider, Vector2 point)
        {
            this.collider = collider;
            this.point = point;
        }

        public Collider2D collider { get; }
        public Vector2 point { get; }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public bool isKinematic { get; set; }

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>
        /// Set-only here, while Unity's rotation can also be read back, in degrees.
        /// </summary>
        public float rotation
        {
            set => transform.rotation = Quaternion.Euler(0f, 0f, value);
        }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (!isKinematic)
            {
                velocity += force * ((mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime) / mass);
            }
        }

        public void AddTorque(float torque)
        {
            if (!isKinematic)
            {
                // Divides by mass where Unity uses the body's rotational inertia, so the angular
                // change differs from Unity's.
                angularVelocity += torque * Time.fixedDeltaTime / mass * Mathf.Rad2Deg;
            }
        }
    }

    public class Collider2D : Behaviour
    {
        internal virtual void GetWorldBounds(out Vector2 min, out Vector2 max) => BoundsOf(new Vector2[0], out min, out max);

        internal void BoundsOf(Vector2[] localPoints, out Vector2 min, out Vector2 max)
        {
            min = new Vector2(float.MaxValue, float.MaxValue);
            max = new Vector2(float.MinValue, float.MinValue);
            foreach (var p in localPoints)
            {
                Vector2 w = transform.TransformPoint(p);
                min = new Vector2(Math.Min(min.x, w.x), Math.Min(min.y, w.y));
                max = new Vector2(Math.Max(max.x, w.x), Math.Max(max.y, w.y));
            }
            if (localPoints.Length == 0)
            {
                min = max = transform.position;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        /// <summary>
        /// Always a unit square around the transform, since this stub has no size or offset for it.
        /// </summary>
        internal override void GetWorldBounds(out Vector2 min, out Vector2 max)
        {
            BoundsOf(new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) }, out min, out max);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override void GetWorldBounds(out Vector2 min, out Vector2 max)
        {
            Vector2 centre = transform.position;
            Vector3 scale = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(scale.x), Math.Abs(scale.y));
            min = centre - new Vector2(r, r);
            max = centre + new Vector2(r, r);
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        private Vector2[][] _paths = { new[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };

        public void SetPath(int index, Vector2[] points)
        {
            if (index >= _paths.Length)
            {
                Array.Resize(ref _paths, index + 1);
            }
            _paths[index] = (Vector2[])(points ?? new Vector2[0]).Clone();
        }

        internal override void GetWorldBounds(out Vector2 min, out Vector2 max)
        {
            BoundsOf(_paths.Where(p => p != null).SelectMany(p => p).ToArray(), out min, out max);
        }
    }

    public class EdgeCollider2D : Collider2D
    {
        private Vector2[] _points = { new Vector2(-0.5f, 0f), new Vector2(0.5f, 0f) };

        public Vector2[] points
        {
            get => (Vector2[])_points.Clone();
            set => _points = (Vector2[])(value ?? new Vector2[0]).Clone();
        }

        internal override void GetWorldBounds(out Vector2 min, out Vector2 max) => BoundsOf(_points, out min, out max);
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
    }

    public class HingeJoint2D : AnchoredJoint2D
    {
    }

    public struct ContactPoint2D
    {
        public ContactPoint2D(Vector2 point, Vector2 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector2 point { get; }
        public Vector2 normal { get; }
    }

    public class Collision2D
    {
        public Collision2D(Collider2D collider, Vector2 relativeVelocity, params ContactPoint2D[] contacts)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts;
        }

        public Collider2D collider { get; set; }
        public Vector2 relativeVelocity { get; set; }
        public ContactPoint2D[] contacts { get; set; } = new ContactPoint2D[0];
        public GameObject gameObject => collider != null ? collider.gameObject : null;
        public int contactCount => contacts?.Length ?? 0;

        public int GetContacts(ContactPoint2D[] results)
        {
            int n = Math.Min(contactCount, results.Length);
            Array.Copy(contacts, results, n);
            return n;
        }
    }
}
