// Stand-in for UnityEngine.Physics2D, RaycastHit2D, Collision2D and ContactPoint2D: raycasts against the live
// circle and box colliders by plain geometry, and a fixed step (hooked on EngineLoop.FixedStepCallbacks by the
// first Rigidbody2D, so the core loop needs no change) that moves the bodies and sends OnTriggerEnter2D/Stay2D/
// Exit2D and OnCollisionEnter2D/Exit2D to the overlapping colliders' objects. No collision response is computed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit2D
    {
        public Vector2 point { get; set; }
        public Vector2 normal { get; set; }
        public float distance { get; set; }
        public float fraction { get; set; }
        public Collider2D collider { get; set; }
        public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit)
        {
            return hit.collider != null;
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
    }

    public class Collision2D
    {
        internal Collision2D(Collider2D self, Collider2D other)
        {
            otherCollider = self;
            collider = other;
            Vector2 a = self.WorldCenter, b = other.WorldCenter;
            Vector2 mid = (a + b) * 0.5f;
            // Each collision here carries one contact. It lies midway between the two centres,
            // with its normal pointing from the other centre towards this one. Unity instead
            // reports the points where the shapes actually touch, and may report several.
            contacts = new[] { new ContactPoint2D { point = mid, normal = (a - b).normalized, collider = other, otherCollider = self } };
        }

        /// <summary>The other object's collider.</summary>
        public Collider2D collider { get; private set; }
        public Collider2D otherCollider { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
        public ContactPoint2D[] contacts { get; private set; }

        public Vector2 relativeVelocity
        {
            get
            {
                Rigidbody2D a = otherCollider.attachedRigidbody, b = collider.attachedRigidbody;
                return (b != null ? b.velocity : Vector2.zero) - (a != null ? a.velocity : Vector2.zero);
            }
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        static bool s_Hooked;
        static HashSet<long> s_Touching = new HashSet<long>();
        static readonly Dictionary<long, KeyValuePair<Collider2D, Collider2D>> s_Pairs = new Dictionary<long, KeyValuePair<Collider2D, Collider2D>>();

        public static Vector2 gravity = new Vector2(0f, -9.81f);
        public static bool queriesHitTriggers = true;
        public static bool queriesStartInColliders = true;

        internal static void Hook()
        {
            if (s_Hooked) return;
            s_Hooked = true;
            EngineLoop.FixedStepCallbacks += () => Simulate(Time.fixedDeltaTime);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance)
        {
            return Raycast(origin, direction, distance, DefaultRaycastLayers);
        }

        /// <summary>The nearest live collider on a layer in layerMask that the ray enters within distance.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D[] hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : new RaycastHit2D();
        }

        /// <summary>Every hit, nearest first.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            List<RaycastHit2D> hits = new List<RaycastHit2D>();
            Vector2 dir = direction.normalized;
            if (dir == Vector2.zero || distance < 0f) return hits.ToArray();
            foreach (Collider2D c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !queriesHitTriggers) continue;
                Vector2 normal;
                float t = c.RayDistance(origin, dir, out normal);
                if (t < 0f || t > distance) continue;
                if (t == 0f && !queriesStartInColliders) continue;
                RaycastHit2D hit = new RaycastHit2D();
                hit.collider = c;
                hit.distance = t;
                hit.point = origin + dir * t;
                hit.normal = normal;
                hit.fraction = float.IsInfinity(distance) || distance == 0f ? 0f : t / distance;
                hits.Add(hit);
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        /// <summary>
        /// This ignores queriesHitTriggers, so it returns a trigger collider even when that is
        /// false. Unity's overlap queries skip triggers in that case.
        /// </summary>
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask)
        {
            foreach (Collider2D c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (ShapeOverlapsCircle(c, point, radius)) return c;
            }
            return null;
        }

        static List<Collider2D> LiveColliders()
        {
            List<Collider2D> result = new List<Collider2D>();
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (go == null || !go.activeInHierarchy) continue;
                foreach (Collider2D c in go.GetComponents<Collider2D>())
                    if (c != null && c.enabled) result.Add(c);
            }
            return result;
        }

        static List<Rigidbody2D> LiveBodies()
        {
            List<Rigidbody2D> result = new List<Rigidbody2D>();
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (go == null || !go.activeInHierarchy) continue;
                foreach (Rigidbody2D b in go.GetComponents<Rigidbody2D>())
                    if (b != null && b.IsLive) result.Add(b);
            }
            return result;
        }

        /// <summary>One physics step: moves the bodies, then sends the contact messages.</summary>
        public static void Simulate(float step)
        {
            // This returns nothing, unlike Unity's Physics2D.Simulate, which returns a bool.
            foreach (Rigidbody2D body in LiveBodies())
                Move(body, step);
            Contacts();
        }

        static void Move(Rigidbody2D body, float step)
        {
            if (!body.isKinematic)
            {
                body.velocity += gravity * body.gravityScale * step;
                if (body.drag > 0f) body.velocity *= 1f / (1f + body.drag * step);
                if (body.angularDrag > 0f) body.angularVelocity *= 1f / (1f + body.angularDrag * step);
            }
            HingeJoint2D hinge = body.GetComponent<HingeJoint2D>();
            Transform t = body.transform;
            // A hinged body loses its linear velocity and turns about its own anchor's current
            // world point. connectedBody and connectedAnchor play no part, unlike Unity, where the
            // hinge pins the anchor to the connected body or to a fixed world point.
            if (hinge != null && hinge.enabled)
            {
                Vector3 pivot = t.TransformPoint(new Vector3(hinge.anchor.x, hinge.anchor.y, 0f));
                body.velocity = Vector2.zero;
                if (body.angularVelocity != 0f)
                {
                    t.rotation = Quaternion.AngleAxis(body.angularVelocity * step, Vector3.forward) * t.rotation;
                    Vector3 moved = t.TransformPoint(new Vector3(hinge.anchor.x, hinge.anchor.y, 0f));
                    t.position += new Vector3(pivot.x - moved.x, pivot.y - moved.y, 0f);
                }
                return;
            }
            if (body.velocity != Vector2.zero)
                t.position += new Vector3(body.velocity.x * step, body.velocity.y * step, 0f);
            if (body.angularVelocity != 0f)
                t.rotation = Quaternion.AngleAxis(body.angularVelocity * step, Vector3.forward) * t.rotation;
        }

        static long PairKey(Collider2D a, Collider2D b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            if (x > y)
            {
                int tmp = x;
                x = y;
                y = tmp;
            }
            return ((long)x << 32) | (uint)y;
        }

        static bool Dynamic(Rigidbody2D body)
        {
            return body != null && body.IsLive && !body.isKinematic;
        }

        static void Contacts()
        {
            List<Collider2D> colliders = LiveColliders();
            HashSet<long> touching = new HashSet<long>();
            List<KeyValuePair<Collider2D, Collider2D>> entered = new List<KeyValuePair<Collider2D, Collider2D>>();
            List<KeyValuePair<Collider2D, Collider2D>> stayed = new List<KeyValuePair<Collider2D, Collider2D>>();
            Rigidbody2D[] bodies = new Rigidbody2D[colliders.Count];
            for (int i = 0; i < colliders.Count; i++) bodies[i] = colliders[i].attachedRigidbody;
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    // a contact needs a dynamic body on one side, and two different bodies
                    if (!Dynamic(bodies[i]) && !Dynamic(bodies[j])) continue;
                    if (bodies[i] != null && ReferenceEquals(bodies[i], bodies[j])) continue;
                    Collider2D a = colliders[i], b = colliders[j];
                    if (!Overlaps(a, b)) continue;
                    long key = PairKey(a, b);
                    touching.Add(key);
                    KeyValuePair<Collider2D, Collider2D> pair = new KeyValuePair<Collider2D, Collider2D>(a, b);
                    if (s_Touching.Contains(key)) stayed.Add(pair);
                    else entered.Add(pair);
                    s_Pairs[key] = pair;
                }
            }
            List<KeyValuePair<Collider2D, Collider2D>> exited = new List<KeyValuePair<Collider2D, Collider2D>>();
            foreach (long key in s_Touching)
            {
                if (touching.Contains(key)) continue;
                KeyValuePair<Collider2D, Collider2D> pair;
                if (s_Pairs.TryGetValue(key, out pair)) exited.Add(pair);
                s_Pairs.Remove(key);
            }
            s_Touching = touching;

            foreach (KeyValuePair<Collider2D, Collider2D> p in entered) Send(p, true, "OnTriggerEnter2D", "OnCollisionEnter2D");
            foreach (KeyValuePair<Collider2D, Collider2D> p in stayed) Send(p, true, "OnTriggerStay2D", "OnCollisionStay2D");
            foreach (KeyValuePair<Collider2D, Collider2D> p in exited) Send(p, false, "OnTriggerExit2D", "OnCollisionExit2D");
        }

        static void Send(KeyValuePair<Collider2D, Collider2D> pair, bool needLive, string triggerMessage, string collisionMessage)
        {
            Collider2D a = pair.Key, b = pair.Value;
            if (a == null || b == null) return;
            if (needLive && (!a.IsLive || !b.IsLive)) return;
            if (a.isTrigger || b.isTrigger)
            {
                SendTo(a, triggerMessage, b);
                SendTo(b, triggerMessage, a);
            }
            else
            {
                SendTo(a, collisionMessage, new Collision2D(a, b));
                SendTo(b, collisionMessage, new Collision2D(b, a));
            }
        }

        static void SendTo(Collider2D target, string message, object arg)
        {
            if (target == null || target.gameObject == null) return;
            // Only the collider's own object gets the message. Unity also sends it to the object
            // holding the attached Rigidbody2D when that is a different object.
            target.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
        }

        static bool Overlaps(Collider2D a, Collider2D b)
        {
            CircleCollider2D ca = a as CircleCollider2D;
            if (ca != null) return ShapeOverlapsCircle(b, ca.WorldCenter, ca.WorldRadius);
            CircleCollider2D cb = b as CircleCollider2D;
            if (cb != null) return ShapeOverlapsCircle(a, cb.WorldCenter, cb.WorldRadius);
            BoxCollider2D ba = a as BoxCollider2D, bb = b as BoxCollider2D;
            if (ba != null && bb != null) return BoxesOverlap(ba, bb);
            // A pair that is neither two circles, a circle and a box, nor two boxes counts as
            // apart. So a collider of any other shape never touches anything here, unlike Unity.
            return false;
        }

        static bool ShapeOverlapsCircle(Collider2D shape, Vector2 center, float radius)
        {
            CircleCollider2D circle = shape as CircleCollider2D;
            if (circle != null)
            {
                float r = circle.WorldRadius + radius;
                return (circle.WorldCenter - center).sqrMagnitude <= r * r;
            }
            BoxCollider2D box = shape as BoxCollider2D;
            if (box != null)
            {
                Vector2 d = center - box.WorldCenter;
                Vector2 h = box.WorldHalfSize;
                float x = Mathf.Clamp(Vector2.Dot(d, box.AxisX), -h.x, h.x);
                float y = Mathf.Clamp(Vector2.Dot(d, box.AxisY), -h.y, h.y);
                Vector2 closest = box.WorldCenter + box.AxisX * x + box.AxisY * y;
                return (closest - center).sqrMagnitude <= radius * radius;
            }
            return false;
        }

        static bool BoxesOverlap(BoxCollider2D a, BoxCollider2D b)
        {
            Vector2[] pa = a.Corners(), pb = b.Corners();
            Vector2[] axes = { a.AxisX, a.AxisY, b.AxisX, b.AxisY };
            foreach (Vector2 axis in axes)
            {
                float minA = float.MaxValue, maxA = float.MinValue, minB = float.MaxValue, maxB = float.MinValue;
                foreach (Vector2 p in pa)
                {
                    float v = Vector2.Dot(p, axis);
                    minA = Math.Min(minA, v);
                    maxA = Math.Max(maxA, v);
                }
                foreach (Vector2 p in pb)
                {
                    float v = Vector2.Dot(p, axis);
                    minB = Math.Min(minB, v);
                    maxB = Math.Max(maxB, v);
                }
                if (maxA < minB || maxB < minA) return false;
            }
            return true;
        }
    }
}
