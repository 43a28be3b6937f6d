// Stand-in for Unity's physics, plain: rigidbodies move by velocity, gravity and MovePosition,
// rest on top of non-trigger colliders without a body, and colliders that begin to overlap send
// OnCollisionEnter or OnTriggerEnter once. Colliders are axis-aligned boxes, spheres are round.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse,
        VelocityChange
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public bool useGravity = true;
        public float mass = 1;
        public float drag;
        internal Vector3? movePosition;
        internal Quaternion? moveRotation;

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        /// <summary>
        /// Velocity changes at once here, as soon as AddForce is called, whereas Unity applies the
        /// force during the next physics step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic)
            {
                return;
            }

            velocity += mode == ForceMode.Impulse ? force / mass
                : mode == ForceMode.VelocityChange ? force
                : force / mass * Time.fixedDeltaTime;
        }

        public void MovePosition(Vector3 target) => movePosition = target;
        public void MoveRotation(Quaternion target) => moveRotation = target;
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        public bool enabled = true;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public abstract Bounds bounds { get; }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        /// <summary>
        /// These bounds ignore the transform's rotation, so a rotated box keeps its unrotated
        /// extent, while Unity's Collider.bounds encloses the rotated box.
        /// </summary>
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.Scale(size, transform.lossyScale));
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        internal float worldRadius => radius * Mathf.Max(Mathf.Abs(transform.lossyScale.x), Mathf.Max(Mathf.Abs(transform.lossyScale.y), Mathf.Abs(transform.lossyScale.z)));
        public override Bounds bounds => new Bounds(transform.TransformPoint(center), Vector3.one * worldRadius * 2);
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public struct LayerMask
    {
        private static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        /// <summary>
        /// Layer names are the project's settings; a name not yet listed takes the next free layer.
        /// </summary>
        public static int NameToLayer(string layerName)
        {
            // An unknown name is appended and gets the next index here, whereas Unity's
            // NameToLayer returns -1 for a layer that is not defined.
            if (!layers.Contains(layerName))
            {
                layers.Add(layerName);
            }

            return layers.IndexOf(layerName);
        }

        public static int GetMask(params string[] layerNames) => layerNames.Aggregate(0, (mask, layer) => mask | 1 << NameToLayer(layer));
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        private static Collider[] ActiveColliders() =>
            Scene.Components.OfType<Collider>().Where(c => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy).ToArray();

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return ActiveColliders().Any(c => (layerMask & 1 << c.gameObject.layer) != 0 &&
                                              c.bounds.IntersectRay(origin, direction.normalized, out var distance) &&
                                              distance <= maxDistance);
        }

        internal static void Simulate()
        {
            var dt = Time.fixedDeltaTime;
            var colliders = ActiveColliders();
            var grounds = colliders.Where(c => !c.isTrigger && c.attachedRigidbody == null).ToArray();
            foreach (var body in Scene.Components.OfType<Rigidbody>().Where(b => !b.destroyed && b.gameObject.activeInHierarchy).ToArray())
            {
                if (body.movePosition.HasValue)
                {
                    body.transform.position = body.movePosition.Value;
                }

                if (body.moveRotation.HasValue)
                {
                    body.transform.rotation = body.moveRotation.Value;
                }

                body.movePosition = null;
                body.moveRotation = null;
                if (body.isKinematic)
                {
                    continue;
                }

                if (body.useGravity)
                {
                    body.velocity += gravity * dt;
                }

                body.velocity *= Mathf.Max(0, 1 - body.drag * dt);
                body.transform.position += body.velocity * dt;
                foreach (var own in colliders.Where(c => !c.isTrigger && c.attachedRigidbody == body))
                {
                    foreach (var ground in grounds)
                    {
                        Rest(body, own, ground);
                    }
                }
            }

            Contacts(colliders);
        }

        /// <summary>
        /// A body whose centre is above a ground it overlaps is lifted onto its top and stops falling.
        /// </summary>
        private static void Rest(Rigidbody body, Collider own, Collider ground)
        {
            Bounds mine = own.bounds, top = ground.bounds;
            if (mine.Intersects(top) && mine.center.y >= top.max.y)
            {
                body.transform.position += new Vector3(0, top.max.y - mine.min.y, 0);
                body.velocity.y = Mathf.Max(0, body.velocity.y);
            }
        }

        private static bool Overlap(Collider a, Collider b)
        {
            if (a is SphereCollider sa && b is SphereCollider sb)
            {
                return Vector3.Distance(sa.bounds.center, sb.bounds.center) <= sa.worldRadius + sb.worldRadius;
            }

            return a.bounds.Intersects(b.bounds);
        }

        private static void Contacts(Collider[] colliders)
        {
            var now = new HashSet<(Collider, Collider)>();
            for (var i = 0; i < colliders.Length; i++)
            {
                for (var j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    if ((bodyA == null && bodyB == null) || bodyA == bodyB || !Overlap(a, b))
                    {
                        continue;
                    }

                    now.Add((a, b));
                    if (touching.Contains((a, b)) || a.destroyed || b.destroyed)
                    {
                        continue;
                    }

                    // Kinematic bodies count like any other body here, so two kinematic colliders
                    // still get OnCollisionEnter, which Unity does not send between two kinematic
                    // bodies.
                    if (a.isTrigger || b.isTrigger)
                    {
                        a.gameObject.SendMessage("OnTriggerEnter", b);
                        b.gameObject.SendMessage("OnTriggerEnter", a);
                    }
                    else
                    {
                        a.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = b });
                        b.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = a });
                    }
                }
            }

            touching.Clear();
            touching.UnionWith(now);
        }
    }
}
