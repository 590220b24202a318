// Stand-in for UnityEngine.Physics, Collider, BoxCollider and RaycastHit (3D): a raycast against the live box
// colliders by plain geometry (the UI's click boxes); no bodies are simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }

        /// <summary>Entry distance along a unit-direction ray (0 when the origin is inside), or -1 on a miss.</summary>
        internal virtual float RayDistance(Ray ray)
        {
            // A collider type without its own test is never hit in this stub, whereas Unity tests
            // every collider shape.
            return -1f;
        }
    }

    public sealed class BoxCollider : Collider
    {
        public BoxCollider()
        {
            size = Vector3.one;
        }

        public Vector3 center { get; set; }
        public Vector3 size { get; set; }

        internal override float RayDistance(Ray ray)
        {
            // The ray in the box's own (unscaled) frame, where the box spans center +- size / 2.
            Vector3 o = transform.InverseTransformPoint(ray.origin);
            Vector3 d = transform.InverseTransformDirection(ray.direction);
            Vector3 s = transform.lossyScale;
            d = new Vector3(s.x != 0f ? d.x / s.x : 0f, s.y != 0f ? d.y / s.y : 0f, s.z != 0f ? d.z / s.z : 0f);
            // Starting tMin at 0 makes a ray from inside the box hit at distance 0, where Unity's
            // Physics.Raycast skips a collider the ray starts inside.
            float tMin = 0f, tMax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float h = Math.Abs(size[i]) * 0.5f;
                float lo = center[i] - h, hi = center[i] + h;
                if (Math.Abs(d[i]) < 1E-12f)
                {
                    if (o[i] < lo || o[i] > hi) return -1f;
                    continue;
                }
                float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
                if (t1 > t2)
                {
                    float tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                tMin = Math.Max(tMin, t1);
                tMax = Math.Min(tMax, t2);
                if (tMin > tMax) return -1f;
            }
            return tMin;
        }
    }

    /// <summary>
    /// Unity's hit also carries the surface normal, which this stub's hit lacks.
    /// </summary>
    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray)
        {
            RaycastHit hit;
            return Raycast(ray, out hit, float.PositiveInfinity, DefaultRaycastLayers);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool found = false;
            foreach (GameObject go in EngineLoop.AllGameObjects())
            {
                if (go == null || !go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (Collider c in go.GetComponents<Collider>())
                {
                    if (c == null || !c.enabled) continue;
                    float t = c.RayDistance(ray);
                    if (t < 0f || t > maxDistance || (found && t >= hitInfo.distance)) continue;
                    hitInfo.collider = c;
                    hitInfo.distance = t;
                    hitInfo.point = ray.GetPoint(t);
                    found = true;
                }
            }
            return found;
        }
    }
}
