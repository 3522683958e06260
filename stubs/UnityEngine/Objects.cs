// Stand-in for the Unity engine (UnityEngine): objects, game objects, components and transforms.
// Their life cycle (Awake, OnEnable, Start, Update, OnDisable, coroutines) is run by Player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";

        public virtual string name { get => _name; set => _name = value ?? ""; }

        /// <summary>
        /// Here any reference that is not null converts to true; Unity also gives false for a
        /// destroyed object.
        /// </summary>
        public static implicit operator bool(Object obj) => !ReferenceEquals(obj, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject clone = Player.Clone(source, parent);
            return original is GameObject ? clone as T : clone.GetComponent(original.GetType()) as T;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // The transform is held outside components, so asking for Transform or RectTransform
            // finds nothing here. Unity's FindObjectsOfType returns transforms too.
            return Player.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().ToArray();
        }

        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        /// <summary>Active in hierarchy as the components last saw it (Awake/OnEnable/OnDisable sent).</summary>
        internal bool liveActive;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool live)
        {
            this.name = name;
            // In this stub every object gets a RectTransform, while Unity gives a new GameObject a
            // plain Transform.
            transform = new RectTransform();
            transform.Attach(this);
            liveActive = live;
            Player.Objects.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Player.Refresh(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.m_Type0) == null) AddComponent(required.m_Type0);
            }
            Component component = AddRaw(type);
            Player.FillSerialized(component, 0);
            if (liveActive) Player.Activate(component);
            return component;
        }

        internal Component AddRaw(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.Attach(this);
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            if (type.IsInstanceOfType(transform)) return transform;
            return components.FirstOrDefault(type.IsInstanceOfType);
        }

        public void SendMessage(string methodName, object value)
        {
            if (!activeInHierarchy) return;
            bool received = false;
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray())
            {
                MethodInfo method = Player.FindMethod(behaviour.GetType(), methodName, value?.GetType());
                if (method == null) continue;
                received = true;
                method.Invoke(behaviour, new[] { value });
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        private GameObject _gameObject;

        internal void Attach(GameObject owner) => _gameObject = owner;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;
        public override string name { get => _gameObject.name; set => _gameObject.name = value; }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();

        public Component GetComponent(Type type) => _gameObject.GetComponent(type);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var found = new List<Component>();
            Collect(transform, type, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect(Transform node, Type type, bool includeInactive, List<Component> found)
        {
            if (!includeInactive && !node.gameObject.activeInHierarchy) return;
            if (type.IsInstanceOfType(node)) found.Add(node);
            found.AddRange(node.gameObject.components.Where(type.IsInstanceOfType));
            for (int i = 0; i < node.childCount; i++) Collect(node.GetChild(i), type, includeInactive, found);
        }
    }

    public class Transform : Component
    {
        private Transform _parent;
        private readonly List<Transform> _children = new List<Transform>();

        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
        public Quaternion localRotation { get; set; } = Quaternion.identity;

        public Transform parent { get => _parent; set => SetParent(value); }
        public int childCount => _children.Count;

        public Transform GetChild(int index) => _children[index];

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>
        /// worldPositionStays is ignored, and position is a stored value that parents never change.
        /// In Unity, position is in world space and reparenting adjusts the local values.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            SetParentRaw(newParent);
            Player.Refresh(gameObject);
        }

        internal void SetParentRaw(Transform newParent)
        {
            _parent?._children.Remove(this);
            _parent = newParent;
            newParent?._children.Add(this);
        }

        public int GetSiblingIndex() => _parent == null ? 0 : _parent._children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (_parent == null) return;
            _parent._children.Remove(this);
            _parent._children.Insert(Math.Max(0, Math.Min(index, _parent._children.Count)), this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 pivot { get; set; }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;
        internal bool awoken;
        internal bool started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (awoken && gameObject.liveActive) Player.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Player.StopCoroutines(c => c == routine);

        public void StopCoroutine(IEnumerator routine) => Player.StopCoroutines(c => c.routine == routine);

        public void StopAllCoroutines() => Player.StopCoroutines(c => c.owner == this);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object wait;
        internal int yieldFrame;
        internal int yieldPhase;
        internal double resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
}
