// Stand-in for the Unity engine's 2D physics, in plain form: bodies moved each fixed step, colliders as
// axis-aligned boxes, trigger messages when two boxes start or stop overlapping, and raycasts by layer.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public class Rigidbody2D : Component
    {
        [SerializeField]
        private Vector2 currentVelocity;
        private Vector2 force;

        public float gravityScale = 1f;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;

        public bool IsSleeping { get; private set; }

        public Vector2 velocity
        {
            get { return currentVelocity; }
            set
            {
                currentVelocity = value;
                if (value != Vector2.zero)
                {
                    IsSleeping = false;
                }
            }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set
            {
                bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic;
                IsSleeping = false;
            }
        }

        /// <summary>
        /// Moves the body at once; Unity applies MovePosition during the next physics step.
        /// </summary>
        public void MovePosition(Vector2 target)
        {
            position = target;
        }

        public void AddForce(Vector2 f)
        {
            force += f;
            IsSleeping = false;
        }

        public void Sleep()
        {
            IsSleeping = true;
            currentVelocity = Vector2.zero;
        }

        public void WakeUp()
        {
            IsSleeping = false;
        }

        internal void Step(float dt)
        {
            if (!IsSleeping && bodyType != RigidbodyType2D.Static)
            {
                if (bodyType == RigidbodyType2D.Dynamic)
                {
                    // Force acts as if the mass were 1, since this stub has no mass; Unity divides
                    // by the body's mass.
                    currentVelocity += (Physics2D.gravity * gravityScale + force) * dt;
                }
                position += currentVelocity * dt;
            }
            force = Vector2.zero;
        }
    }

    /// <summary>
    /// This stub has no isTrigger or offset: every collider counts as a trigger centred on its
    /// transform.
    /// </summary>
    public class Collider2D : Behaviour
    {
        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        internal virtual Vector2 HalfSize { get { return Vector2.zero; } }

        internal Vector2 Min { get { return Center - HalfSize; } }

        internal Vector2 Max { get { return Center + HalfSize; } }

        internal Vector2 Center
        {
            get { return transform.position; }
        }

        internal bool Overlaps(Collider2D other)
        {
            return Min.x < other.Max.x && other.Min.x < Max.x && Min.y < other.Max.y && other.Min.y < Max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 HalfSize
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) / 2f;
            }
        }
    }

    /// <summary>
    /// Unlike Unity's, this has no implicit bool conversion, so a miss shows as a null collider.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public float distance;

        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public struct LayerMask
    {
        private static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "TouchArea", "HittableLeft", "HittableRight", "Drone" };

        public int value;

        public static int NameToLayer(string layerName)
        {
            return Array.IndexOf(layers, layerName);
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);

        private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();

        private static List<Collider2D> Colliders()
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToList();
        }

        /// <summary>
        /// Bodies never collide here, since overlaps only raise trigger messages; Unity pushes
        /// non-trigger colliders apart.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                body.Step(dt);
            }
            List<Collider2D> colliders = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra != null || rb != null) && ra != rb && a.Overlaps(b))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach ((Collider2D a, Collider2D b) in now.Where(p => !contacts.Contains(p)).ToList())
            {
                Tell(a, b, "OnTriggerEnter2D");
            }
            foreach ((Collider2D a, Collider2D b) in contacts.Where(p => !now.Contains(p)).ToList())
            {
                Tell(a, b, "OnTriggerExit2D");
            }
            contacts = now;
        }

        /// <summary>
        /// Only enter and exit are sent; Unity also sends OnTriggerStay2D on each step a contact
        /// lasts.
        /// </summary>
        private static void Tell(Collider2D a, Collider2D b, string message)
        {
            foreach ((Collider2D self, Collider2D other) in new[] { (a, b), (b, a) })
            {
                if (self == null || other == null || !self.gameObject.activeInHierarchy || !other.gameObject.activeInHierarchy
                    || Engine.IsPendingDestroy(self.gameObject) || Engine.IsPendingDestroy(other.gameObject))
                {
                    continue;
                }
                foreach (MonoBehaviour m in self.gameObject.components.OfType<MonoBehaviour>().Where(m => m.enabled && m.awakened).ToList())
                {
                    Engine.Send(m, message, other);
                }
            }
        }

        internal static void Clear()
        {
            contacts.Clear();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            return RaycastAll(origin, direction, distance, layerMask).FirstOrDefault();
        }

        /// <summary>The colliders of the mask's layers that the ray meets within the distance, nearest first; a zero direction tests the point.</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            Vector2 dir = direction.sqrMagnitude > 0 ? direction / direction.magnitude : Vector2.zero;
            foreach (Collider2D c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                float enter = 0, exit = dir == Vector2.zero ? 0 : distance;
                if (Slab(origin.x, dir.x, c.Min.x, c.Max.x, ref enter, ref exit) && Slab(origin.y, dir.y, c.Min.y, c.Max.y, ref enter, ref exit))
                {
                    hits.Add(new RaycastHit2D { collider = c, point = origin + dir * enter, distance = enter });
                }
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }

        private static bool Slab(float origin, float dir, float min, float max, ref float enter, ref float exit)
        {
            if (Math.Abs(dir) < 1e-6f)
            {
                return origin >= min && origin <= max;
            }
            float t1 = (min - origin) / dir, t2 = (max - origin) / dir;
            enter = Math.Max(enter, Math.Min(t1, t2));
            exit = Math.Min(exit, Math.Max(t1, t2));
            return enter <= exit;
        }
    }
}
