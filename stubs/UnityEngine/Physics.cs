// Stand-in for Unity's physics: a plain box stand-in. Each collider is its bounds box (no rotation,
// capsules and spheres are boxes). CharacterController.Move moves up or down first, then sideways,
// stopping at the boxes of enabled solid colliders in the way (not triggers, other controllers, the
// mover's own children or layer pairs the matrix ignores) and reports each stop to OnControllerColliderHit;
// it is grounded when resting on a box's top. Raycasts and sphere casts hit boxes (not one they start in),
// OverlapSphere finds boxes within the radius. Once a frame, after FixedUpdate, OnTriggerEnter/Stay/Exit
// go to both objects of each overlapping pair of a trigger and a collider of a character controller.
// Not done: rigidbody simulation, collision messages, slopes, steps, rotated boxes, exits when an object
// is switched off or destroyed (as Unity 4, the pair is dropped silently).
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Physics
    {
        internal const float ContactOffset = 0.01f;
        internal static readonly List<Collider> sColliders = new List<Collider>();
        static readonly bool[] sIgnored = new bool[32 * 32];
        static HashSet<KeyValuePair<Collider, Collider>> sTouching = new HashSet<KeyValuePair<Collider, Collider>>();

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            sIgnored[layer1 * 32 + layer2] = ignore;
            sIgnored[layer2 * 32 + layer1] = ignore;
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return sIgnored[layer1 * 32 + layer2];
        }

        /// <summary>The colliders in the scene that take part: enabled, on an active object.</summary>
        internal static List<Collider> Live()
        {
            sColliders.RemoveAll(c => c.mDestroyed);
            return sColliders.FindAll(c => c.enabled && c.gameObject.activeInHierarchy);
        }

        /// <summary>The colliders whose box comes within the radius of the position.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            return Live().FindAll(c =>
            {
                Bounds b = c.bounds;
                Vector3 near = new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
                return (near - position).magnitude <= radius;
            }).ToArray();
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return SphereCastAll(origin, 0f, direction, maxDistance, layerMask);
        }

        /// <summary>The boxes (grown by the radius) that the ray meets within the distance and the mask, not
        /// counting one it starts inside; the point is on the box's face.</summary>
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
        {
            Vector3 dir = Vector3.Normalize(direction);
            float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in Live())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0)
                    continue;
                Vector3 min = c.bounds.min, max = c.bounds.max;
                float[] lo = { min.x - radius, min.y - radius, min.z - radius }, hi = { max.x + radius, max.y + radius, max.z + radius };
                float enter = 0f, exit = maxDistance;
                int axis = -1;
                for (int i = 0; i < 3 && enter <= exit; i++)
                {
                    if (Mathf.Abs(d[i]) < 1e-6f)
                    {
                        if (o[i] < lo[i] || o[i] > hi[i])
                            enter = float.MaxValue;
                        continue;
                    }
                    float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                    if (Mathf.Min(t1, t2) > enter)
                    {
                        enter = Mathf.Min(t1, t2);
                        axis = i;
                    }
                    exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                }
                if (axis < 0 || enter > exit)
                    continue;
                float[] n = new float[3];
                n[axis] = d[axis] > 0f ? -1f : 1f;
                Vector3 normal = new Vector3(n[0], n[1], n[2]);
                hits.Add(new RaycastHit { point = origin + dir * enter - normal * radius, normal = normal, distance = enter, collider = c });
            }
            return hits.ToArray();
        }

        /// <summary>The character controller the collider belongs to (on its object or above), else null.</summary>
        static CharacterController Controller(Collider c)
        {
            for (Transform t = c.transform; t != null; t = t.mParent)
            {
                CharacterController controller = t.GetComponent<CharacterController>();
                if (controller != null)
                    return controller;
            }
            return null;
        }

        static bool Within(Transform t, Transform root)
        {
            for (; t != null; t = t.mParent)
                if (t == root)
                    return true;
            return false;
        }

        /// <summary>Whether the boxes overlap on every axis but the one given (-1: on all three).</summary>
        internal static bool Across(Bounds a, Bounds b, int axis)
        {
            for (int i = 0; i < 3; i++)
                if (i != axis && (Get(a.min, i) >= Get(b.max, i) || Get(a.max, i) <= Get(b.min, i)))
                    return false;
            return true;
        }

        internal static float Get(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }

        /// <summary>The frame's trigger messages: enter for pairs that began to overlap, stay for those that go on,
        /// exit for those that stopped while both take part.</summary>
        internal static void Step()
        {
            Dictionary<Collider, CharacterController> owners = new Dictionary<Collider, CharacterController>();
            foreach (Collider c in Live())
                owners[c] = Controller(c);
            HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
            foreach (Collider trigger in owners.Keys)
                if (trigger.isTrigger)
                    foreach (KeyValuePair<Collider, CharacterController> other in owners)
                        if (other.Value != null && other.Value != owners[trigger] && !GetIgnoreLayerCollision(trigger.gameObject.layer, other.Key.gameObject.layer)
                            && !touching.Contains(new KeyValuePair<Collider, Collider>(other.Key, trigger)) && Across(trigger.bounds, other.Key.bounds, -1))
                            touching.Add(new KeyValuePair<Collider, Collider>(trigger, other.Key));
            HashSet<KeyValuePair<Collider, Collider>> before = sTouching;
            sTouching = touching;
            foreach (KeyValuePair<Collider, Collider> pair in touching)
                Send(pair, before.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (KeyValuePair<Collider, Collider> pair in before)
                if (!touching.Contains(pair) && owners.ContainsKey(pair.Key) && owners.ContainsKey(pair.Value))
                    Send(pair, "OnTriggerExit");
        }

        static void Send(KeyValuePair<Collider, Collider> pair, string message)
        {
            if (pair.Key.gameObject.activeInHierarchy && pair.Value.gameObject.activeInHierarchy)
            {
                pair.Key.gameObject.SendMessage(message, pair.Value, SendMessageOptions.DontRequireReceiver);
                pair.Value.gameObject.SendMessage(message, pair.Key, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>The solid boxes a controller stops at.</summary>
        internal static List<Collider> Solids(CharacterController mover)
        {
            return Live().FindAll(c => !c.isTrigger && !(c is CharacterController) && !Within(c.transform, mover.transform)
                && !GetIgnoreLayerCollision(c.gameObject.layer, mover.gameObject.layer));
        }

        internal static void Clear()
        {
            sColliders.Clear();
            sTouching.Clear();
            System.Array.Clear(sIgnored, 0, sIgnored.Length);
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

        internal Collider()
        {
            Physics.sColliders.Add(this);
        }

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

        /// <summary>World-space box around the collider (a point at the object for a plain collider); a mirrored
        /// object keeps a positive size.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.Scale(transform.lossyScale, LocalSize);
                return new Bounds(transform.position + Vector3.Scale(transform.lossyScale, LocalCenter), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
            }
        }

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
        bool mGrounded;

        public Vector3 center { get { return mCenter; } set { mCenter = value; } }
        public float height { get { return mHeight; } set { mHeight = value; } }
        public Vector3 velocity { get { return mVelocity; } }
        public bool isGrounded { get { return mGrounded; } }

        /// <summary>Moves up or down, then along x, then along z, each time stopping at the nearest solid box in
        /// the way (OnControllerColliderHit goes to the object for it); records the velocity and whether the
        /// controller now rests on a box's top.</summary>
        public void Move(Vector3 motion)
        {
            Vector3 start = transform.position;
            List<Collider> solids = Physics.Solids(this);
            List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
            float[] amount = { motion.y, motion.x, motion.z };
            int[] axes = { 1, 0, 2 };
            for (int i = 0; i < 3; i++)
            {
                if (amount[i] == 0f)
                    continue;
                int a = axes[i];
                float wanted = amount[i];
                Bounds box = bounds;
                Collider stop = null;
                foreach (Collider c in solids)
                {
                    Bounds other = c.bounds;
                    if (!Physics.Across(box, other, a))
                        continue;
                    float gap = wanted > 0f ? Physics.Get(other.min, a) - Physics.Get(box.max, a) : Physics.Get(other.max, a) - Physics.Get(box.min, a);
                    if (wanted > 0f ? gap >= -Physics.ContactOffset && gap < amount[i] : gap <= Physics.ContactOffset && gap > amount[i])
                    {
                        amount[i] = wanted > 0f ? Mathf.Max(gap, 0f) : Mathf.Min(gap, 0f);
                        stop = c;
                    }
                }
                transform.position = transform.position + Axis(a, amount[i]);
                if (stop != null)
                {
                    Vector3 normal = Axis(a, wanted > 0f ? -1f : 1f);
                    Bounds moved = bounds;
                    Vector3 point = moved.center - Vector3.Scale(moved.extents, normal);
                    hits.Add(new ControllerColliderHit { collider = stop, point = point, normal = normal, moveDirection = Vector3.Normalize(motion) });
                }
            }
            mVelocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
            Bounds feet = bounds;
            mGrounded = solids.Exists(c => Physics.Across(feet, c.bounds, 1) && Mathf.Abs(c.bounds.max.y - feet.min.y) <= Physics.ContactOffset);
            foreach (ControllerColliderHit hit in hits)
                SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
        }

        static Vector3 Axis(int axis, float value)
        {
            return new Vector3(axis == 0 ? value : 0f, axis == 1 ? value : 0f, axis == 2 ? value : 0f);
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
