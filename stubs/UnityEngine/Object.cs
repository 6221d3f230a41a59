// Plain stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, ScriptableObject and the attributes the scripts carry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().Name + ")";

        /// <summary>Removed at the end of the frame, or after t seconds of game time.</summary>
        public static void Destroy(Object obj, float t = 0) { if (!IsNull(obj)) Engine.ScheduleDestroy(obj, Time.time + t); }
        public static T FindObjectOfType<T>() where T : Object =>
            Engine.Components().OfType<T>().FirstOrDefault(c => !(c is Component k) || k.gameObject.activeInHierarchy);
        /// <summary>The object (a component's: its object) stays when Host.NewScene loads the next scene.</summary>
        public static void DontDestroyOnLoad(Object target) { var go = target as GameObject ?? (target as Component)?.gameObject; if (go != null) go.kept = true; }
        public static Object Instantiate(Object original) => Engine.Clone(original, null);
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            Object copy = Engine.Clone(original, null);
            Transform t = copy is GameObject g ? g.transform : ((Component)copy).transform;
            t.position = position; t.rotation = rotation;
            return copy;
        }
        internal virtual void OnDestroyed() { }
        internal object MemberwiseCloneObject() => MemberwiseClone();
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        internal bool asset, kept;
        internal bool Kept => transform.parent == null ? kept : transform.parent.gameObject.Kept;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            AddComponent<Transform>();
            Engine.objects.Add(this);
        }
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy);
        internal void SetActiveSilently(bool value) { active = value; }

        /// <summary>
        /// Turning an object off calls no OnDisable on its scripts here, unlike Unity.
        /// </summary>
        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value) Engine.WakeTree(this);
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null) AddComponent(req.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            Engine.Added(c);
            return c;
        }
        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => transform.SelfAndDescendants().SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
        public Component[] GetComponentsInChildren(Type type) => transform.SelfAndDescendants()
            .SelectMany(t => t.gameObject.components.Where(c => !c.destroyed && type.IsInstanceOfType(c))).ToArray();
        /// <summary>
        /// A name containing '/' is matched as a whole name, not followed as a path as in Unity.
        /// </summary>
        public static GameObject Find(string name) => Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        /// <summary>Calls the named method on every script of this object.</summary>
        public void SendMessage(string method, object value = null) => Engine.Send(this, method, value == null ? new object[0] : new[] { value });
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        /// <summary>
        /// Read-only here, while Unity also lets a component set its object's tag.
        /// </summary>
        public string tag { get => gameObject.tag; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
        /// <summary>After Instantiate copied this component: lists it owns are copied too.</summary>
        internal virtual void Cloned() { }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so changing it calls no OnEnable or OnDisable, unlike Unity's property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal List<Coroutine> coroutines = new List<Coroutine>();
        internal void ResetClone() { awoken = started = false; coroutines = new List<Coroutine>(); }

        public static void print(object message) => Debug.Log(message);
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            co.Step();
            return co;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only runs the constructor; Unity also calls Awake and OnEnable.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }

    public class Transform : Component
    {
        Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition = Vector3.zero;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            Vector3 pos = position; Quaternion rot = rotation;
            parentT?.children.Remove(this);
            parentT = p;
            p?.children.Add(this);
            if (worldPositionStays) { position = pos; rotation = rot; }
            if (p != null && gameObject.activeInHierarchy) Engine.WakeTree(gameObject);
        }
        public int childCount => children.Count;
        public Transform GetChild(int i) => children[i];
        /// <summary>
        /// Looks only at direct children by exact name; Unity also follows a '/' path.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        internal IEnumerable<Transform> SelfAndDescendants() => new[] { this }.Concat(children.SelectMany(c => c.SelfAndDescendants()));

        public Vector3 lossyScale => parentT == null ? localScale : Vector3.Scale(parentT.lossyScale, localScale);
        public Vector3 position
        {
            get => parentT == null ? localPosition : parentT.TransformPoint(localPosition);
            set => localPosition = parentT == null ? value : parentT.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => parentT == null ? localRotation : parentT.rotation * localRotation;
            set => localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; }
        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = lossyScale, local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        /// <summary>Moves in local space, as Unity's default.</summary>
        public void Translate(Vector3 d) => position += rotation * d;
        /// <summary>Turns by Euler angles in local space, as Unity's default.</summary>
        public void Rotate(Vector3 euler) => localRotation = localRotation * Quaternion.Euler(euler);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }
    public class AddComponentMenu : Attribute { public AddComponentMenu(string menu) { } }
    public class HideInInspector : Attribute { }
    public class SerializeField : Attribute { }
}
