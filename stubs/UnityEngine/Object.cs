// Stand-in for Unity's engine: game objects, their ordered children and their components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        // Copies the whole tree with its components; references and listeners inside it point at the copy.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var map = new Dictionary<object, object>();
            GameObject copy = Clone(original as GameObject ?? ((Component)(object)original).gameObject, map);
            foreach (object c in map.Values)
                if (c is Component)
                    for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                        foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            f.SetValue(c, Remap(f.GetValue(c), map));
            copy.transform.SetParent(parent);
            copy.transform.position = position;
            copy.name = original.name + "(Clone)";
            return (T)map[original];
        }

        static GameObject Clone(GameObject go, Dictionary<object, object> map)
        {
            var copy = new GameObject(go.name);
            copy.SetActive(go.activeSelf);
            map[go] = copy;
            map[go.transform] = copy.transform;
            foreach (Component c in go.components)
                if (!(c is Transform))
                {
                    // The copy gets every field of the original, including lists and the flag that
                    // Start has run. A copy of a started behaviour therefore never gets Start and
                    // shares its lists with the original; in Unity, the copy gets its own Start.
                    Component cc = (Component)c.MemberwiseClone();
                    copy.components.Add(cc);
                    map[c] = cc;
                }
            foreach (Transform child in go.transform.children)
                Clone(child.gameObject, map).transform.SetParent(copy.transform);
            return copy;
        }

        static object Remap(object value, Dictionary<object, object> map)
        {
            if (value != null && map.ContainsKey(value)) return map[value];
            var e = value as UnityEventBase;
            if (e == null) return value;
            var copy = (UnityEventBase)Activator.CreateInstance(e.GetType());
            foreach (Delegate d in e.calls)
                copy.calls.Add(d.Target != null && map.ContainsKey(d.Target) ? Delegate.CreateDelegate(d.GetType(), map[d.Target], d.Method) : d);
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
    }

    public class Transform : Component
    {
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 position;

        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform p)
        {
            (parent == null ? SceneManagement.SceneManager.roots : parent.children).Remove(this);
            parent = p;
            (p == null ? SceneManagement.SceneManager.roots : p.children).Add(this);
        }
    }

    public sealed class GameObject : Object
    {
        public readonly Transform transform;
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            SceneManagement.SceneManager.roots.Add(transform);
        }

        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public void SetActive(bool value) { active = value; }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T) return (T)(object)c;
            return default(T);
        }

        // Serialized fields get the empty value that Unity's deserialisation gives them.
        public T AddComponent<T>() where T : Component, new()
        {
            // Unity calls Awake and OnEnable when a component is added to an active object; this
            // stub calls neither.
            var c = new T { gameObject = this };
            for (Type t = typeof(T); t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && f.GetValue(c) == null)
                    {
                        if (f.FieldType == typeof(string)) f.SetValue(c, "");
                        else if (f.FieldType.IsArray) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                        else if (typeof(UnityEventBase).IsAssignableFrom(f.FieldType)) f.SetValue(c, Activator.CreateInstance(f.FieldType));
                    }
            components.Add(c);
            return c;
        }

        // The first active object of that name.
        public static GameObject Find(string name)
        {
            foreach (GameObject go in SceneManagement.SceneManager.All())
                if (go.activeInHierarchy && go.name == name) return go;
            return null;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.Start(routine); }
        public void StopCoroutine(IEnumerator routine) { Engine.Stop(routine); }
        public static void print(object message) { Debug.Log(message); }
    }

    public class Coroutine { }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }
}
