// Stand-in for UnityEngine.Object and GameObject: Unity's == and bool on destroyed objects,
// Destroy, DontDestroyOnLoad, Instantiate (a deep copy of the hierarchy whose references inside it
// point at the copy), FindObjectsOfType, tags, activation and components.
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
        string object_name = "";

        public virtual string name { get => object_name; set => object_name = value; }

        public static implicit operator bool(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool a_alive = a, b_alive = b;
            if (!a_alive || !b_alive)
                return a_alive == b_alive;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override string ToString() => name;

        public static void Destroy(Object o) => Engine.destroy(o);
        public static void DontDestroyOnLoad(Object o)
        {
            var go = o is Component c ? c.gameObject : (GameObject)o;
            // A child object marks its whole root as persistent; Unity only honours
            // DontDestroyOnLoad on root objects and warns for others.
            go.transform.root.gameObject.persistent = true;
        }

        /// <summary>
        /// Only components on active objects are searched, so a GameObject or ScriptableObject type
        /// finds nothing here, unlike Unity.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.liveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();

        public static Object Instantiate(Object original) => Instantiate<Object>(original);
        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Anything but a GameObject or Component fails this cast, where Unity also clones a
            // ScriptableObject.
            var source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            var copy = copyHierarchy(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    copyFields(from, (Component)pair.Value, map);
            if (parent != null)
                copy.transform.SetParent(parent, false);
            Engine.awakenCreated(copy);
            return (T)map[original];
        }

        static GameObject copyHierarchy(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType());
            copy.tag = source.tag;
            copy.active_self = source.active_self;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.copyLocal(source.transform);
            foreach (var component in source.components.Skip(1))
                map[component] = copy.addComponent(component.GetType());
            foreach (Transform child in source.transform)
                copyHierarchy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void copyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            // Every instance field is copied, private ones included; Unity copies only serialized
            // fields and gives the others their initial values.
            for (var type = from.GetType(); type != typeof(Component); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    field.SetValue(to, mapValue(field.GetValue(from), map));
        }

        static object mapValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    if (o is StateMachineBehaviour behaviour)
                        return behaviour.copy();
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Events.UnityEventBase _:
                    // Events are replaced by new empty ones, so their listeners are not copied,
                    // whereas Unity copies persistent listeners.
                    return Activator.CreateInstance(value.GetType());
                case Array array:
                    var new_array = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        new_array.SetValue(mapValue(array.GetValue(i), map), i);
                    return new_array;
                case IList list when value.GetType().IsGenericType:
                    var new_list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        new_list.Add(mapValue(item, map));
                    return new_list;
                default:
                    // Other values, plain class instances included, stay shared with the original;
                    // Unity deep-copies serializable classes.
                    return value;
            }
        }
    }

    public class ScriptableObject : Object
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active_self = true;
        internal bool persistent;

        /// <summary>
        /// Any string may be set; Unity throws for a tag that is not defined in the project.
        /// </summary>
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name) : this(name, typeof(Transform)) { }

        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            var transform_type = types.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            transform = (Transform)addComponent(transform_type);
            Engine.register(this);
            foreach (var type in types.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
        }

        internal Component addComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public Component AddComponent(Type type)
        {
            var component = addComponent(type);
            Engine.awakenAdded(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public bool activeSelf => active_self;
        public bool activeInHierarchy => active_self && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was_active = activeInHierarchy;
            active_self = value;
            if (!was_active && activeInHierarchy)
                Engine.activated(this);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            Engine.liveObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray();

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public T[] GetComponents<T>() => components.Where(c => c is T && !c.destroyed).Cast<T>().ToArray();

        // The object searched from counts even when inactive; its inactive descendants only with include_inactive.
        internal IEnumerable<GameObject> subtree(bool include_inactive)
        {
            yield return this;
            foreach (Transform child in transform)
                if (include_inactive || child.gameObject.active_self)
                    foreach (var g in child.gameObject.subtree(include_inactive))
                        yield return g;
        }

        public Component[] GetComponentsInChildren(Type type, bool include_inactive = false) =>
            subtree(include_inactive).SelectMany(g => g.components).Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();
        public T[] GetComponentsInChildren<T>(bool include_inactive = false) =>
            GetComponentsInChildren(typeof(T), include_inactive).Cast<T>().ToArray();
        public T GetComponentInChildren<T>(bool include_inactive = false) =>
            GetComponentsInChildren<T>(include_inactive).FirstOrDefault();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent(typeof(T)) != null)
                    return t.gameObject.GetComponent<T>();
            return default;
        }
    }
}
