// Stand-in for Unity's physics: colliders, the character controller and rigidbodies store what they
// are given; nothing is simulated. Queries find nothing (OverlapSphere is empty, no layer pair is
// ignored), so no collision or trigger message is ever sent. CharacterController.Move moves the
// transform by the whole motion (no collision) and is never grounded.
namespace UnityEngine
{
    public static class Physics
    {
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return new Collider[0];
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return new RaycastHit[0];
        }

        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            return new RaycastHit[0];
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return false;
        }
    }

    public struct LayerMask
    {
        /// <summary>The index of the named layer in Engine.LayerNames, -1 if there is none.</summary>
        public static int NameToLayer(string layerName)
        {
            return System.Array.IndexOf(Engine.LayerNames, layerName);
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool mEnabled = true;
        [SerializeField] bool mIsTrigger;

        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
        public bool isTrigger { get { return mIsTrigger; } set { mIsTrigger = value; } }

        /// <summary>The Rigidbody on this object or the nearest parent, else null.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.mParent)
                    if (t.GetComponent<Rigidbody>() != null)
                        return t.GetComponent<Rigidbody>();
                return null;
            }
        }

        /// <summary>World-space box around the collider (a point at the object for a plain collider).</summary>
        public Bounds bounds { get { return new Bounds(transform.position + Vector3.Scale(transform.lossyScale, LocalCenter), Vector3.Scale(transform.lossyScale, LocalSize)); } }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalSize { get { return Vector3.zero; } }
    }

    public class BoxCollider : Collider
    {
        internal override Vector3 LocalSize { get { return new Vector3(1f, 1f, 1f); } }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] float mRadius = 0.5f;

        public float radius { get { return mRadius; } set { mRadius = value; } }

        internal override Vector3 LocalSize { get { return new Vector3(2f * mRadius, 2f * mRadius, 2f * mRadius); } }
    }

    /// <summary>A sphere of Unity's default radius 0.5.</summary>
    public class SphereCollider : Collider
    {
        internal override Vector3 LocalSize { get { return new Vector3(1f, 1f, 1f); } }
    }

    public class CharacterController : Collider
    {
        [SerializeField] Vector3 mCenter;
        [SerializeField] float mHeight = 2f;
        const float Radius = 0.5f;
        Vector3 mVelocity;

        public Vector3 center { get { return mCenter; } set { mCenter = value; } }
        public float height { get { return mHeight; } set { mHeight = value; } }
        public Vector3 velocity { get { return mVelocity; } }
        public bool isGrounded { get { return false; } }

        /// <summary>Moves the transform by the motion (nothing blocks it) and records the velocity.</summary>
        public void Move(Vector3 motion)
        {
            transform.position = transform.position + motion;
            mVelocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
        }

        internal override Vector3 LocalCenter { get { return mCenter; } }
        internal override Vector3 LocalSize { get { return new Vector3(2f * Radius, Mathf.Max(mHeight, 2f * Radius), 2f * Radius); } }
    }

    /// <summary>Stores its velocity; forces change it as for a 1 kg body over one frame. No simulation moves it.</summary>
    public class Rigidbody : Component
    {
        [SerializeField] bool mIsKinematic;

        public bool isKinematic { get { return mIsKinematic; } set { mIsKinematic = value; } }
        public Vector3 velocity { get; set; }

        public void AddForce(Vector3 force)
        {
            if (!mIsKinematic)
                velocity += force * Time.deltaTime;
        }

        public void AddForceAtPosition(Vector3 force, Vector3 position)
        {
            AddForce(force);
        }

        /// <summary>A push away from the explosion, fading to nothing at the radius, lifted by upwardsModifier.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 offset = transform.position - from;
            float distance = offset.magnitude;
            if (explosionRadius > 0f && distance > explosionRadius)
                return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            AddForce(Vector3.Normalize(offset) * explosionForce * falloff);
        }
    }

    public class Collision
    {
        public Rigidbody rigidbody { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
        public Vector3 relativeVelocity { get; internal set; }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 moveDirection { get; internal set; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
    }
}
