// Stand-in for the Unity engine: Object, the base of all that a scene holds, with Unity's null for
// destroyed objects.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o && this == o;
        public override int GetHashCode() => base.GetHashCode();

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectsOfType(typeof(T)).FirstOrDefault();

        public static Object[] FindObjectsOfType(Type type) => GameObject.scene.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components).Where(type.IsInstanceOfType).ToArray();

        /// <summary>A copy of the object and its components, placed under the parent.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name + "(Clone)") { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            copy.transform.parent = parent;
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (var c in original.components.Where(c => !(c is Transform)))
                copy.Attach((Component)c.MemberwiseClone());
            return copy;
        }

        /// <summary>Destroys the object at the end of the frame.</summary>
        public static void Destroy(Object obj) => MonoBehaviour.toDestroy.Add(obj);

        /// <summary>There is one scene here, so nothing is unloaded anyway.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                foreach (Transform child in g.transform) DestroyNow(child.gameObject);
                foreach (var c in g.components.ToList()) DestroyNow(c);
                g.transform.parent = null;
                GameObject.scene.Remove(g);
            }
            o.destroyed = true;
            if (o is Component component) component.gameObject.components.Remove(component);
            if (o is MonoBehaviour b) b.Destroyed();
        }
    }
}
