// Stand-in for the Unity engine (see README.md): objects, components and the scene graph, with
// only the members that the game's scripts and the example host call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static GameObject Instantiate(GameObject original)
        {
            return Engine.Clone(original, original.transform.position);
        }

        // Nothing here is rotated, so the rotation is not kept.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, position);
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj)
        {
            Engine.destroyQueue.Add(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            (target is Component c ? c.gameObject : (GameObject)target).kept = true;
        }

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        internal bool kept;
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            this.activeSelf = true;
            this.transform = new Transform { gameObject = this };
            this.components.Add(this.transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; }
        public bool activeInHierarchy
        {
            get { return this.activeSelf && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); }
        }

        // Components that were never awake get their Awake once the object is active.
        public void SetActive(bool value)
        {
            this.activeSelf = value;
            if (value)
            {
                Engine.Awaken(this);
            }
        }

        public T GetComponent<T>()
        {
            return this.components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>()
        {
            if (!this.activeInHierarchy)
            {
                return default;
            }
            return this.components.OfType<T>().Concat(this.transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()))
                .FirstOrDefault(c => c != null);
        }

        // Awake runs at once, unless a scene or a copy is being built.
        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            foreach (var field in Engine.SerializedFields(typeof(T)))
            {
                // Unity's serializer leaves no serialized list or array null.
                Type type = field.FieldType;
                if (field.GetValue(component) == null && (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    field.SetValue(component, type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : Activator.CreateInstance(type));
                }
            }
            this.components.Add(component);
            Engine.components.Add(component);
            Engine.Awaken(this);
            return component;
        }

        public static GameObject Find(string name)
        {
            return Engine.objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }

        public void SendMessage(string methodName)
        {
            this.SendMessage(methodName, null);
        }

        // Calls the method on each of the object's scripts that has it, as triggers and buttons do.
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            foreach (var script in this.components.OfType<MonoBehaviour>().ToList())
            {
                received |= Engine.Send(script, methodName, value);
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        internal bool awake, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return this.gameObject.transform; } }

        public T GetComponent<T>()
        {
            return this.gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return this.gameObject.GetComponentInChildren<T>();
        }

        internal virtual void Awake()
        {
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        // Runs the method after the given seconds of scaled time, unless the object is destroyed.
        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add((this, methodName, Time.time + time));
        }

        internal override void Awake()
        {
            Engine.Send(this, "Awake", null);
        }
    }

    // Nothing is rotated or scaled, so a position is the parent's plus the local one.
    public class Transform : Component
    {
        internal Vector3 localPosition;
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();

        internal Transform()
        {
        }

        public Vector3 position
        {
            get { return this.parent == null ? this.localPosition : this.parent.position + this.localPosition; }
            set { this.localPosition = this.parent == null ? value : value - this.parent.position; }
        }

        public int childCount { get { return this.children.Count; } }

        public Transform GetChild(int index)
        {
            return this.children[index];
        }

        // Keeps the world position, as Unity's SetParent does.
        public void SetParent(Transform parent)
        {
            Vector3 world = this.position;
            this.parent?.children.Remove(this);
            this.parent = parent;
            parent?.children.Add(this);
            this.position = world;
        }

        public void Translate(Vector3 translation)
        {
            this.position += translation;
        }
    }
}
