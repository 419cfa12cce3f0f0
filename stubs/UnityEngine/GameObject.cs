// Stand-in for the Unity engine: GameObject, and the serializer's new instances for the null fields of
// an added component.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        public string tag = "Untagged";
        public int layer;

        public Transform transform { get; private set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            scene.Add(this);
            AddComponent(typeof(Transform));
            foreach (var type in components) AddComponent(type);
        }

        /// <summary>
        /// This stub only sets a flag. Unlike Unity, no OnEnable or OnDisable runs, and Awake and
        /// Start wait for the next RunFrame.
        /// </summary>
        public void SetActive(bool value) => active = value;

        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>A RectTransform takes the plain Transform's place, as in Unity (added before any
        /// parenting here).</summary>
        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            if (component is Transform t)
            {
                components.Remove(transform);
                transform = t;
            }
            Attach(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            foreach (var f in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type t = f.FieldType;
                bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField));
                bool created = t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) || t == typeof(UnityEvent)
                    || t.IsDefined(typeof(SerializableAttribute)) && t.IsClass && t.GetConstructor(Type.EmptyTypes) != null;
                if (serialized && created && f.GetValue(component) == null) f.SetValue(component, Activator.CreateInstance(t));
            }
            if (component is MonoBehaviour b) b.Added();
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
                if (c is T found) return found;
            return default;
        }

        /// <summary>Calls the named method, at any access level, on every behaviour of the object.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            // A method that no behaviour has is skipped silently, unlike Unity's SendMessage,
            // which by default logs an error when there is no receiver.
            foreach (var c in components.ToArray())
                if (c is MonoBehaviour b) b.Send(methodName, value);
        }
    }
}
