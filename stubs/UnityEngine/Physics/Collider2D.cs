// Stand-in for UnityEngine.Collider2D, CircleCollider2D and BoxCollider2D: shapes placed by their transform
// (offset, scale, z rotation) that Physics2D tests by plain geometry.
using System;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>The Rigidbody2D this collider moves with (on its object or a parent), or null.</summary>
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        /// <summary>
        /// A collider type that does not override this gets a zero-size box at its transform
        /// position in this stub, where Unity gives the bounds of the shape.
        /// </summary>
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>The collider's centre in world space.</summary>
        internal Vector2 WorldCenter { get { return transform.TransformPoint(new Vector3(offset.x, offset.y, 0f)); } }

        internal bool IsLive { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

        /// <summary>Entry distance along a unit-direction ray (0 when the origin is inside), or -1 on a miss.</summary>
        internal virtual float RayDistance(Vector2 origin, Vector2 direction, out Vector2 normal)
        {
            normal = Vector2.zero;
            // Collider types without their own test are never hit by 2D rays in this stub, whereas
            // Unity casts against every collider shape.
            return -1f;
        }

        internal virtual bool ContainsPoint(Vector2 point)
        {
            // Likewise, no point lies inside such a collider here, while Unity tests points
            // against the real shape.
            return false;
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public CircleCollider2D()
        {
            radius = 0.5f;
        }

        public float radius { get; set; }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
            }
        }

        public override Bounds bounds
        {
            get
            {
                float r = WorldRadius;
                Vector2 c = WorldCenter;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(r * 2f, r * 2f, 0f));
            }
        }

        internal override bool ContainsPoint(Vector2 point)
        {
            return (point - WorldCenter).sqrMagnitude <= WorldRadius * WorldRadius;
        }

        internal override float RayDistance(Vector2 origin, Vector2 direction, out Vector2 normal)
        {
            Vector2 c = WorldCenter;
            float r = WorldRadius;
            Vector2 m = origin - c;
            normal = Vector2.zero;
            float cc = Vector2.Dot(m, m) - r * r;
            if (cc <= 0f)
            {
                normal = -direction;
                return 0f;
            }
            float b = Vector2.Dot(m, direction);
            if (b > 0f) return -1f;
            float disc = b * b - cc;
            if (disc < 0f) return -1f;
            float t = -b - (float)Math.Sqrt(disc);
            normal = (origin + direction * t - c).normalized;
            return t;
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public BoxCollider2D()
        {
            size = Vector2.one;
        }

        public Vector2 size { get; set; }

        /// <summary>World half-extents along the box's own axes.</summary>
        internal Vector2 WorldHalfSize
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Math.Abs(size.x * s.x) * 0.5f, Math.Abs(size.y * s.y) * 0.5f);
            }
        }

        internal Vector2 AxisX { get { return ((Vector2)(transform.rotation * Vector3.right)).normalized; } }
        internal Vector2 AxisY { get { return ((Vector2)(transform.rotation * Vector3.up)).normalized; } }

        public override Bounds bounds
        {
            get
            {
                Vector2 h = WorldHalfSize;
                Vector2 ax = AxisX * h.x, ay = AxisY * h.y;
                float ex = Math.Abs(ax.x) + Math.Abs(ay.x);
                float ey = Math.Abs(ax.y) + Math.Abs(ay.y);
                Vector2 c = WorldCenter;
                return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(ex * 2f, ey * 2f, 0f));
            }
        }

        internal override bool ContainsPoint(Vector2 point)
        {
            Vector2 d = point - WorldCenter;
            Vector2 h = WorldHalfSize;
            return Math.Abs(Vector2.Dot(d, AxisX)) <= h.x && Math.Abs(Vector2.Dot(d, AxisY)) <= h.y;
        }

        internal override float RayDistance(Vector2 origin, Vector2 direction, out Vector2 normal)
        {
            normal = Vector2.zero;
            Vector2 ax = AxisX, ay = AxisY;
            Vector2 h = WorldHalfSize;
            Vector2 d = origin - WorldCenter;
            // the ray in the box's own frame
            float ox = Vector2.Dot(d, ax), oy = Vector2.Dot(d, ay);
            float dx = Vector2.Dot(direction, ax), dy = Vector2.Dot(direction, ay);
            if (Math.Abs(ox) <= h.x && Math.Abs(oy) <= h.y)
            {
                normal = -direction;
                return 0f;
            }
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            Vector2 n = Vector2.zero;
            if (!Slab(ox, dx, h.x, ax, ref tMin, ref tMax, ref n)) return -1f;
            if (!Slab(oy, dy, h.y, ay, ref tMin, ref tMax, ref n)) return -1f;
            if (tMin < 0f || tMin > tMax) return -1f;
            normal = n;
            return tMin;
        }

        static bool Slab(float o, float d, float h, Vector2 axis, ref float tMin, ref float tMax, ref Vector2 normal)
        {
            if (Math.Abs(d) < 1E-12f) return Math.Abs(o) <= h;
            float t1 = (-h - o) / d, t2 = (h - o) / d;
            Vector2 n = -axis;
            if (t1 > t2)
            {
                float tmp = t1;
                t1 = t2;
                t2 = tmp;
                n = axis;
            }
            if (t1 > tMin)
            {
                tMin = t1;
                normal = n;
            }
            if (t2 < tMax) tMax = t2;
            return tMin <= tMax;
        }

        /// <summary>The four corners in world space.</summary>
        internal Vector2[] Corners()
        {
            Vector2 c = WorldCenter;
            Vector2 h = WorldHalfSize;
            Vector2 ax = AxisX * h.x, ay = AxisY * h.y;
            return new[] { c - ax - ay, c + ax - ay, c + ax + ay, c - ax + ay };
        }
    }
}
