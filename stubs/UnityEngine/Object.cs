// Stands in for Unity's object model (UnityEngine: Object, GameObject, Component, Transform, Behaviour,
// MonoBehaviour and the inspector attributes). A destroyed object compares equal to null, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        string _name;

        public virtual string name { get => _name; set => _name = value; }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a._destroyed, bNull = b is null || b._destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o != null;
        public override bool Equals(object o) => o is Object other ? this == other : o is null && this == null;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            GameObject copy = Clone(source, map);
            copy.name = source.name + "(Clone)";
            Engine.Wake(copy);
            return (T)map[original];
        }

        /// <summary>
        /// The rotation argument is ignored, unlike Unity, which applies it to the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Instantiate(original);
            (copy is Component c ? c.transform : ((GameObject)(Object)copy).transform).position = position;
            return copy;
        }

        static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, _activeSelf = source._activeSelf };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source._components)
            {
                if (component is Transform)
                    continue;
                // MemberwiseClone copies every field, private ones included, and arrays and lists
                // stay shared with the original. Unity copies serialized fields only, each into
                // its own instance.
                var clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                if (clone is MonoBehaviour behaviour)
                    behaviour._awoken = behaviour._started = false;
                copy._components.Add(clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform._children)
            {
                Transform childCopy = Clone(child.gameObject, map).transform;
                childCopy._parent = copy.transform;
                copy.transform._children.Add(childCopy);
            }
            foreach (Component component in copy._components)
                for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(component);
                        if (value is Object target && map.TryGetValue(target, out Object mapped))
                            field.SetValue(component, mapped);
                        else if (value is UnityEvent unityEvent)
                            field.SetValue(component, unityEvent.CloneFor(map));
                    }
            return copy;
        }

        /// <summary>
        /// A component is removed at once here, while Unity delays all destruction until after the
        /// current Update loop.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (o is GameObject go)
                Engine._toDestroy.Add(go);
            else if (o is Component c)
                DestroyImmediate(c);
        }

        public static void DestroyImmediate(Object o)
        {
            if (o is Component c)
            {
                c._destroyed = true;
                c.gameObject._components.Remove(c);
                return;
            }
            var go = (GameObject)o;
            foreach (Transform child in go.transform._children.ToArray())
                DestroyImmediate(child.gameObject);
            go._destroyed = true;
            foreach (Component component in go._components)
                component._destroyed = true;
            go.transform.parent?._children.Remove(go.transform);
            Engine._objects.Remove(go);
        }

        public static void DontDestroyOnLoad(Object o) => Engine._kept.Add(o is Component c ? c.gameObject : (GameObject)o);

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject go in Engine._objects)
                if (go.activeInHierarchy && go.GetComponent<T>() is T found)
                    return found;
            return null;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;

        public string tag { get; set; } = "Untagged";
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && !_destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool active => activeInHierarchy;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            _components.Add(transform);
            Engine._objects.Add(this);
        }

        public void SetActive(bool value)
        {
            _activeSelf = value;
            if (value && !Engine._building)
                Engine.Wake(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            _components.Add(component);
            if (!Engine._building)
                Engine.Wake(this);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component component in _components)
                if (component is T found)
                    return found;
            return default;
        }

        public T GetComponentInChildren<T>()
        {
            var all = GetComponentsInChildren<T>();
            return all.Length > 0 ? all[0] : default;
        }

        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, List<T> found)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component component in go._components)
                if (component is T t)
                    found.Add(t);
            foreach (Transform child in go.transform._children)
                Collect(child.gameObject, found);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];
        public IEnumerator GetEnumerator() => _children.GetEnumerator();

        public Vector3 position
        {
            // World position here is the plain sum of local positions; unlike Unity, a parent's
            // scale and rotation are not applied.
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
            position = world;
        }

        public void Translate(Vector3 translation) => position += translation;
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { _owner = this, _routine = routine };
            Engine._coroutines.Add(coroutine);
            Engine.Advance(coroutine);
            return coroutine;
        }

        public void Invoke(string methodName, float time) => Engine._invokes.Add((this, methodName, Time.time + time));

        public static void print(object message) => Debug.Log(message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
