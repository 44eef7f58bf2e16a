// Stand-in for the Unity engine, so that the game's scripts build and run on .NET: objects,
// components, transforms and the player loop that a host steps frame by frame. It keeps the state
// that the scripts set; it does no rendering, physics or sound.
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

        // A deep copy: the object, its children and components; references and lists inside the
        // copy point into the copy.
        public static Object Instantiate(Object original)
        {
            // Only a GameObject can be copied in this stub; Unity also accepts a component and
            // copies its GameObject.
            var source = (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var copy = source.Copy(map);
            copy.name = source.name + "(Clone)";
            copy.transform.localPosition = source.transform.position;
            copy.transform.localRotation = source.transform.rotation;
            foreach (var pair in map)
                if (pair.Key is Component && !(pair.Key is Transform))
                    foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                        field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
            return copy;
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is IList list)
            {
                var copy = value is Array array ? (IList)array.Clone() : (IList)Activator.CreateInstance(value.GetType());
                for (int i = 0; i < list.Count; i++)
                    if (copy is Array) copy[i] = Remap(list[i], map); else copy.Add(Remap(list[i], map));
                return copy;
            }
            return value != null && map.TryGetValue(value, out var mapped) ? mapped : value;
        }

        // Carried out at the end of the frame.
        public static void Destroy(Object obj)
        {
            if (obj != null) PlayerLoop.destroyed.Add(obj);
        }

        // The active objects, or the components of the active objects, in hierarchy order.
        public static T[] FindObjectsOfType<T>()
        {
            var found = new List<T>();
            void Walk(Transform t)
            {
                if (!t.gameObject.activeSelf) return;
                found.AddRange(t.gameObject.components.Prepend<object>(t.gameObject).OfType<T>());
                foreach (Transform child in t) Walk(child);
            }
            foreach (var root in PlayerLoop.roots.ToList()) Walk(root);
            return found.ToArray();
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform { get; }
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Attach(new Transform());
            PlayerLoop.roots.Add(transform);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value)
        {
            activeSelf = value;
            PlayerLoop.Enable();
        }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T AddComponent<T>() where T : Component, new() => (T)Attach(new T());
        /// <summary>
        /// A name containing "/" is matched here as one whole name, whereas Unity reads it as a
        /// path.
        /// </summary>
        public static GameObject Find(string name) => FindObjectsOfType<GameObject>().FirstOrDefault(g => g.name == name);

        Component Attach(Component component)
        {
            component.gameObject = this;
            // As Unity's serializer does, public list fields start empty rather than null.
            foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (field.GetValue(component) == null && field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
            components.Add(component);
            return component;
        }

        internal GameObject Copy(Dictionary<object, object> map)
        {
            var copy = new GameObject(name) { tag = tag, layer = layer, activeSelf = activeSelf };
            map[this] = copy;
            map[transform] = copy.transform;
            foreach (var c in components.Where(c => !(c is Transform)))
                map[c] = copy.Attach((Component)Activator.CreateInstance(c.GetType()));
            foreach (Transform child in transform)
            {
                var t = child.gameObject.Copy(map).transform;
                t.Reparent(copy.transform);
                t.localPosition = child.localPosition;
                t.localRotation = child.localRotation;
                t.localScale = child.localScale;
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>
        /// This writes to standard error rather than to Unity's log.
        /// </summary>
        public static void print(object message) => Console.Error.WriteLine(message);
    }

    // Positions and rotations; the scale is kept but not applied.
    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        // Keeps the world position and rotation, as Unity does.
        public Transform parent
        {
            get => parentTransform;
            set { var p = position; var r = rotation; Reparent(value); position = p; rotation = r; }
        }
        internal List<Transform> Siblings => parentTransform == null ? PlayerLoop.roots : parentTransform.children;
        internal void Reparent(Transform value) { Siblings.Remove(this); parentTransform = value; Siblings.Add(this); }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 TransformPoint(Vector3 point) => position + rotation * point;
        public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// This stub matches only a direct child of exactly that name; Unity's lookup also takes a
        /// path.
        /// </summary>
        public Transform FindChild(string name) => children.FirstOrDefault(c => c.name == name);
        public void SetAsLastSibling() { Siblings.Remove(this); Siblings.Add(this); }

        // By index, as Unity does: a child moved away or added during the loop does not throw.
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }
    }

    // The player loop that the host steps, one frame a call.
    public static class PlayerLoop
    {
        internal static List<Transform> roots = new List<Transform>();
        internal static List<Object> destroyed = new List<Object>();
        static HashSet<MonoBehaviour> enabledScripts = new HashSet<MonoBehaviour>();
        static bool loading;
        static GameObject pressed;
        static bool held;

        public static void Step()
        {
            var scripts = Enable();
            // In hierarchy order, so that a parent starts before its children.
            foreach (var b in scripts.Where(b => !b.started)) { b.started = true; Send(b, "Start"); }
            // FixedUpdate runs once per frame here, whereas Unity runs it on a fixed timestep,
            // which can be zero or several times in one frame.
            SendAll(scripts, "FixedUpdate");

            if (Input.mouseHeld && !held && Physics.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector3.forward, out var hit, float.PositiveInfinity, -1))
                SendMessage(pressed = hit.transform.gameObject, "OnMouseDown");
            else if (Input.mouseHeld && pressed != null) SendMessage(pressed, "OnMouseDrag");
            else if (!Input.mouseHeld && pressed != null) { SendMessage(pressed, "OnMouseUp"); pressed = null; }
            held = Input.mouseHeld;

            // This stub never sends LateUpdate, OnDisable or OnDestroy, all of which Unity sends.
            SendAll(scripts, "Update");
            foreach (var animator in Object.FindObjectsOfType<Animator>().Where(a => a.enabled && a.pending))
                if ((animator.time += Time.deltaTime) >= animator.events[animator.state].time)
                {
                    animator.pending = false;
                    SendMessage(animator.gameObject, animator.events[animator.state].message);
                }

            foreach (var obj in destroyed)
                if (obj is GameObject g) g.transform.Siblings.Remove(g.transform);
                else ((Component)obj).gameObject.components.Remove((Component)obj);
            destroyed.Clear();
            Input.keyDown = KeyCode.None;
            if (Application.levelToLoad is int level)
            {
                roots.Clear();
                enabledScripts.Clear();
                pressed = null;
                Application.levelToLoad = null;
                Application.loadedLevel = level;
                loading = true;
                Application.scenes[level]();
                loading = false;
            }
        }

        // Awake and OnEnable for the scripts that have become active and enabled; a loading scene
        // gets them once it is built, before its first frame.
        internal static List<MonoBehaviour> Enable()
        {
            var scripts = Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled).ToList();
            if (loading) return scripts;
            enabledScripts.IntersectWith(scripts);
            foreach (var b in scripts.Where(b => enabledScripts.Add(b)))
            {
                if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
                Send(b, "OnEnable");
            }
            return scripts;
        }

        static void SendAll(List<MonoBehaviour> scripts, string message)
        {
            foreach (var b in scripts.Where(b => b.enabled && b.gameObject.activeInHierarchy)) Send(b, message);
        }

        static void SendMessage(GameObject g, string message)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().Where(b => b.enabled).ToList()) Send(b, message);
        }

        // Found by name, private ones too and ones declared on a base class.
        static void Send(MonoBehaviour b, string message)
        {
            for (var type = b.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                // As Unity does, a script's error is logged and the frame goes on.
                try { method.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null); }
                catch (Exception e) { Console.Error.WriteLine(e); }
                return;
            }
        }
    }
}
