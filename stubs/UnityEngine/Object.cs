// Stand-in for the Unity engine: objects, components, the transform hierarchy and coroutines.
// Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        // Copies the original's object with its children and components; references that point
        // inside the copied object point at the copy's own parts. The copy is active and runs.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            var copy = Copy(original as GameObject ?? (original as Component).gameObject, map);
            foreach (var (source, target) in map)
                if (source is Component c && !(c is Transform))
                    for (var type = c.GetType(); type != typeof(Component); type = type.BaseType)
                        foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        {
                            // Every instance field, private or public, is copied, whereas Unity
                            // copies only serialized fields and leaves the others at their
                            // defaults.
                            var value = field.GetValue(c);
                            if (value is Material m)
                                value = new Material { mainTexture = m.mainTexture };
                            else if (value is Object o && map.ContainsKey(o))
                                value = map[o];
                            field.SetValue(target, value);
                        }
            // The copy is always made active and keeps the original's name, whereas Unity gives an
            // inactive original an inactive copy and adds "(Clone)" to the copy's name.
            copy.active = true;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)map[original];
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            foreach (var c in source.components.Where(c => c != source.transform))
            {
                var component = (Component)Activator.CreateInstance(c.GetType());
                component.gameObject = copy;
                copy.components.Add(component);
                map[c] = component;
            }
            foreach (var child in source.transform.children)
                Copy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        // Removes the object and its children at the end of the frame.
        public static void Destroy(Object obj) => Engine.doomed.Add((GameObject)obj);

        /// <summary>
        /// Each object gives at most its first matching component, through GetComponent, whereas
        /// Unity returns every matching component, several per object included.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Component => Engine.Live.Select(g => g.GetComponent<T>()).Where(c => c != null).ToArray();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, gone;
        public readonly Transform transform;
        public string tag = "Untagged";
        public int layer;

        // A new object joins the running scene.
        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.scene.Add(this);
        }

        internal bool Live => !gone && active && (transform.parent == null || transform.parent.gameObject.Live);

        public void SetActive(bool value) => active = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public static GameObject Find(string name) => Engine.scene.FirstOrDefault(g => g.Live && g.name == name);

        internal void Remove()
        {
            foreach (var child in transform.children.ToList())
                child.gameObject.Remove();
            gone = true;
            Engine.scene.Remove(this);
            transform.parent?.children.Remove(transform);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }

        public Vector3 forward => rotation * Vector3.forward;

        // worldPositionStays false keeps the local position and rotation, now taken from the parent.
        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var (oldPosition, oldRotation) = (position, rotation);
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
            if (worldPositionStays)
                (position, rotation) = (oldPosition, oldRotation);
        }

        public void LookAt(Transform target) => LookAt(target.position);
        public void LookAt(Vector3 worldPosition) => rotation = Quaternion.LookRotation(worldPosition - position);
        public void LookAt(Transform target, Vector3 worldUp) => rotation = Quaternion.LookRotation(target.position - position, worldUp);
        public void Translate(Vector3 translation) => position += rotation * translation;
    }

    public class MonoBehaviour : Component
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Run(routine, null);
        public Coroutine StartCoroutine(string methodName, object value) => Run((IEnumerator)Engine.Call(this, methodName, value), methodName);

        // Stops only the coroutines started by that name.
        public void StopCoroutine(string methodName)
        {
            foreach (var c in Engine.running.Where(c => c.owner == this && c.name == methodName))
                c.done = true;
        }

        Coroutine Run(IEnumerator routine, string name)
        {
            var c = new Coroutine { routine = routine, owner = this, name = name };
            Engine.running.Add(c);
            c.Next();
            return c;
        }
    }
}
