// Stand-in for the Unity engine: plain physics on axis-aligned boxes, with no rotation of colliders,
// friction or bounce. Not the real engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool isTrigger;
    }

    // Centred on its object and moving with it.
    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);
        internal Vector3 min => transform.position - size * 0.5f;
        internal Vector3 max => transform.position + size * 0.5f;
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;

        // Adds the force, along the object's own axes, to the velocity.
        public void AddRelativeForce(Vector3 force, ForceMode mode) => velocity += transform.rotation * force;
    }

    /// <summary>
    /// AddRelativeForce ignores the mode and adds the force as if the mass were 1, while Unity's
    /// Impulse divides by the body's mass.
    /// </summary>
    public enum ForceMode { Impulse }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject => collider.gameObject;
    }

    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public static class LayerMask
    {
        static readonly List<string> layers = new List<string> { "Default" };

        // Each name gets the next free index the first time it is asked for.
        public static int NameToLayer(string layerName)
        {
            if (!layers.Contains(layerName))
                layers.Add(layerName);
            return layers.IndexOf(layerName);
        }
    }

    public static class Physics
    {
        internal static HashSet<(BoxCollider, BoxCollider)> contacts = new HashSet<(BoxCollider, BoxCollider)>();

        static List<BoxCollider> Boxes => Engine.Live.Select(g => g.GetComponent<BoxCollider>()).Where(b => b != null).ToList();

        // Moves every rigidbody by its velocity, sets a body that lands on a solid box on its top, then
        // tells the scripts of both objects of each meeting and parting.
        internal static void Step()
        {
            var boxes = Boxes;
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            var moved = new HashSet<BoxCollider>();
            foreach (var a in boxes)
            {
                var body = a.GetComponent<Rigidbody>();
                if (body == null)
                    continue;
                if (body.useGravity)
                    body.velocity += new Vector3(0, -9.81f * Time.deltaTime, 0);
                a.transform.position += body.velocity * Time.deltaTime;
                moved.Add(a);
                foreach (var b in boxes.Where(b => !moved.Contains(b) && Enumerable.Range(0, 3).All(i => a.min[i] < b.max[i] && b.min[i] < a.max[i])))
                {
                    now.Add((a, b));
                    var p = a.transform.position;
                    // Only a body whose centre is above the other box's top is moved out, and
                    // other overlaps stay, while Unity separates solid colliders in any direction.
                    if (!a.isTrigger && !b.isTrigger && p.y > b.max.y)
                    {
                        a.transform.position = new Vector3(p.x, b.max.y + a.size.y / 2, p.z);
                        body.velocity = new Vector3(body.velocity.x, Math.Max(body.velocity.y, 0), body.velocity.z);
                    }
                }
            }
            // A parting that involves a trigger sends nothing, while Unity sends OnTriggerExit.
            foreach (var (a, b) in contacts.Except(now).Where(pair => !pair.Item1.isTrigger && !pair.Item2.isTrigger))
            {
                Engine.Send(a.gameObject, "OnCollisionExit", new Collision { collider = b });
                Engine.Send(b.gameObject, "OnCollisionExit", new Collision { collider = a });
            }
            foreach (var (a, b) in now.Except(contacts))
            {
                bool trigger = a.isTrigger || b.isTrigger;
                Engine.Send(a.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? b : new Collision { collider = b });
                Engine.Send(b.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? a : new Collision { collider = a });
            }
            contacts = now;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) => Cast(origin, direction.normalized, maxDistance, ~0, out hitInfo);
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) => Cast(ray.origin, ray.direction.normalized, maxDistance, layerMask, out hitInfo);
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask) => Cast(start, (end - start).normalized, Vector3.Distance(start, end), layerMask, out _);

        // The nearest box of the layers in the mask along the ray, triggers included.
        static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float nearest = maxDistance;
            foreach (var box in Boxes.Where(b => (layerMask & 1 << b.gameObject.layer) != 0))
            {
                // With enter starting at 0, a box holding the origin is hit at the origin, while
                // Unity's raycasts don't detect a collider they start inside.
                float enter = 0, exit = nearest;
                for (int i = 0; i < 3; i++)
                {
                    float t1 = (box.min[i] - origin[i]) / direction[i], t2 = (box.max[i] - origin[i]) / direction[i];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter <= exit && (hit.collider == null || enter < nearest))
                {
                    nearest = enter;
                    hit = new RaycastHit { point = origin + direction * enter, collider = box };
                }
            }
            return hit.collider != null;
        }
    }
}
