// Stand-in for UnityEngine.Rigidbody2D, Joint2D/HingeJoint2D, ForceMode2D and CollisionDetectionMode2D: a body
// that Physics2D moves by its velocity (and gravity, when dynamic) on each fixed step; a hinge holds it on its anchor.
namespace UnityEngine
{
    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    public enum CollisionDetectionMode2D
    {
        None = 0,
        Discrete = 0,
        Continuous = 1
    }

    public sealed class Rigidbody2D : Component
    {
        static Rigidbody2D()
        {
            Physics2D.Hook();
        }

        public Rigidbody2D()
        {
            mass = 1f;
            gravityScale = 1f;
            angularDrag = 0.05f;
            simulated = true;
        }

        public Vector2 velocity { get; set; }
        /// <summary>Degrees a second, about z.</summary>
        public float angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool simulated { get; set; }
        public float mass { get; set; }
        public float drag { get; set; }
        public float angularDrag { get; set; }
        public float gravityScale { get; set; }
        public CollisionDetectionMode2D collisionDetectionMode { get; set; }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>Degrees about z.</summary>
        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set
            {
                Vector3 e = transform.eulerAngles;
                transform.rotation = Quaternion.Euler(e.x, e.y, value);
            }
        }

        public void MovePosition(Vector2 position)
        {
            this.position = position;
        }

        public void AddForce(Vector2 force)
        {
            AddForce(force, ForceMode2D.Force);
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (isKinematic || mass <= 0f) return;
            float scale = mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime;
            velocity += force / mass * scale;
        }

        public void AddTorque(float torque)
        {
            AddTorque(torque, ForceMode2D.Force);
        }

        /// <summary>The stand-in takes the body's rotational inertia to be its mass.</summary>
        public void AddTorque(float torque, ForceMode2D mode)
        {
            if (isKinematic || mass <= 0f) return;
            float scale = mode == ForceMode2D.Impulse ? 1f : Time.fixedDeltaTime;
            angularVelocity += torque / mass * scale * Mathf.Rad2Deg;
        }

        internal bool IsLive { get { return simulated && gameObject != null && gameObject.activeInHierarchy; } }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
    }

    public class AnchoredJoint2D : Joint2D
    {
        /// <summary>The pivot in the body's local space.</summary>
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
    }

    /// <summary>Lets its body turn about the anchor only: Physics2D keeps the anchor's world point fixed.</summary>
    public sealed class HingeJoint2D : AnchoredJoint2D
    {
    }
}
