// Stand-in for the Unity engine: GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfField = true;
        internal EngineHost.SceneData ownScene;
        internal bool placeholder;
        /// <summary>
        /// This stub keeps any integer here. Unity's layer property accepts only 0 to 31 and logs
        /// an error otherwise.
        /// </summary>
        public int layer;
        public string tag = "Untagged";

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool rect)
        {
            this.name = name;
            var t = rect ? new RectTransform() : new Transform();
            t.go = this;
            components.Add(t);
            EngineHost.Register(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => activeSelfField;

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed) return false;
                for (var t = transform; t != null; t = t.parentField)
                    if (!t.go.activeSelfField) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfField || destroyed) return;
            bool was = activeInHierarchy;
            activeSelfField = value;
            if (was != activeInHierarchy) EngineHost.ActivationChanged(this, !was);
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, like any unmatched tag. Unity throws
        /// for a tag not defined in its tag manager.
        /// </summary>
        public static GameObject FindWithTag(string tag) =>
            EngineHost.LiveObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform)) EnsureRectTransform();
                return transform;
            }
            // This stub checks only RequireComponent. Unity also refuses a second component whose
            // type carries DisallowMultipleComponent.
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(rc.m_Type0) == null) AddComponent(rc.m_Type0);
            if (typeof(UIBehaviour).IsAssignableFrom(type)) EnsureRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Serializer.Fill(c, 0);
            if (c is MonoBehaviour mb)
            {
                EngineHost.Register(mb);
                if (activeInHierarchy) EngineHost.Activate(mb);
            }
            return c;
        }

        internal void EnsureRectTransform()
        {
            if (transform is RectTransform) return;
            var old = transform;
            var rt = new RectTransform { go = this };
            rt.CopyFrom(old);
            components[0] = rt;
            old.destroyed = true;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return (T)(object)Grow(typeof(T));
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType) ?? Grow(type);

        // A stand-in for an absent prefab carries the component its user asks of it, as the real prefab would.
        Component Grow(Type type)
        {
            if (!placeholder || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            var c = AddComponent(type);
            Resources.FillPlaceholders(c, this, 1);
            return c;
        }

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var found = FindInChildren<T>(includeInactive);
            return found != null ? found : (T)(object)Grow(typeof(T));
        }

        T FindInChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            foreach (var c in components) if (c is T own) return own;
            foreach (var child in transform.children)
            {
                var found = child.go.FindInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(components.OfType<T>());
            foreach (var child in transform.children) child.go.Collect(list, includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parentField)
            {
                if (!t.go.activeInHierarchy) continue;
                foreach (var c in t.go.components) if (c is T found) return found;
            }
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go?.transform;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>() => go.GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (this is MonoBehaviour mb && !destroyed && go != null && go.activeInHierarchy && mb.awoken)
                {
                    if (value) EngineHost.Enable(mb);
                    else EngineHost.Disable(mb);
                }
            }
        }

        public bool isActiveAndEnabled => enabledField && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (go == null || !go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutine(this, routine);
        public void StopAllCoroutines() => EngineHost.StopCoroutines(this);
    }
}
