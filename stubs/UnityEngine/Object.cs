// Stand-in for the Unity engine (not Unity's code): the scene's objects and components, as far as
// the app's scripts use them. PlayerLoop.cs runs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; } = string.Empty;

        /// <summary>
        /// Clones the whole hierarchy; every reference inside it (fields, lists, arrays, nested
        /// [Serializable] objects) is pointed at the clones.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            Dictionary<object, object> clones = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            // The cast means only a GameObject may be passed. Unity also clones a component and
            // returns the clone's matching component.
            GameObject copy = CopyTree((GameObject)(Object)original, null, clones);
            copy.name = original.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in clones.ToList())
            {
                if (pair.Key is Component)
                {
                    foreach (FieldInfo field in SerializedFields(pair.Key.GetType()))
                        field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), clones));
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            return (T)(Object)copy;
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj)
        {
            // Only GameObjects are accepted, while Unity's Destroy also takes a component.
            PlayerLoop.destroyed.Add((GameObject)obj);
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> clones)
        {
            GameObject copy = new GameObject(source.name);
            if (parent != null)
                copy.transform.SetParent(parent);
            copy.SetActive(source.activeSelf);
            clones[source] = copy;
            clones[source.transform] = copy.transform;
            foreach (Component component in source.components.Skip(1))
                clones[component] = copy.AddComponent(component.GetType());
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, copy.transform, clones);
            return copy;
        }

        static object Remap(object value, Dictionary<object, object> clones)
        {
            if (value == null || value is string || value.GetType().IsValueType)
                return value;
            if (value is Object)
                return clones.TryGetValue(value, out object clone) ? clone : value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(Remap(array.GetValue(i), clones), i);
                return copy;
            }
            if (value is IList list)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, clones));
                return copy;
            }
            if (value.GetType().IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Activator.CreateInstance(value.GetType());
                foreach (FieldInfo field in SerializedFields(value.GetType()))
                    field.SetValue(copy, Remap(field.GetValue(value), clones));
                return copy;
            }
            return value;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            // Only public instance fields count here, while Unity also serializes private fields
            // marked [SerializeField].
            return type.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => !f.IsDefined(typeof(NonSerializedAttribute), false));
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform { gameObject = this };
            components.Add(transform);
            PlayerLoop.roots.Add(transform);
        }

        /// <summary>Every object here is a UI object, so its transform is a RectTransform.</summary>
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf { get; private set; } = true;
        internal bool isDestroyed;

        public bool activeInHierarchy =>
            activeSelf && !isDestroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only the flag changes, and no OnEnable or OnDisable runs, as it would in Unity.
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>()
        {
            return components.OfType<T>().ToArray();
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Public string, list and array fields start empty, not null, as Unity's serialization
        /// leaves them.
        /// </summary>
        public Component AddComponent(Type type)
        {
            // No Awake runs here, whereas Unity calls it before AddComponent returns on an active
            // object.
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            foreach (FieldInfo field in SerializedFields(type).Where(f => f.GetValue(component) == null))
            {
                if (field.FieldType == typeof(string))
                    field.SetValue(component, string.Empty);
                else if (field.FieldType.IsArray)
                    field.SetValue(component, Array.CreateInstance(field.FieldType.GetElementType(), 0));
                else if (typeof(IList).IsAssignableFrom(field.FieldType))
                    field.SetValue(component, Activator.CreateInstance(field.FieldType));
            }
            components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken;
        internal bool started;

        /// <summary>Runs to the first yield at once; PlayerLoop resumes it after each Update.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            PlayerLoop.StartCoroutine(this, routine);
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get; private set; }
        public int childCount => children.Count;

        /// <summary>Positions add up along the parents; rotations and scales are not composed.</summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform FindChild(string childName)
        {
            return children.Find(c => c.gameObject.name == childName);
        }

        public void SetParent(Transform newParent)
        {
            // The local position is kept, so the world position changes, while Unity's SetParent
            // keeps the world position by default.
            siblings().Remove(this);
            parent = newParent;
            siblings().Add(this);
        }

        public void SetAsLastSibling()
        {
            siblings().Remove(this);
            siblings().Add(this);
        }

        internal List<Transform> siblings()
        {
            return parent != null ? parent.children : PlayerLoop.roots;
        }
    }

    public class RectTransform : Transform
    {
    }
}
