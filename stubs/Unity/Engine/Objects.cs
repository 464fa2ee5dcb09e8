// Stand-in for Unity's object model: Object (with Unity's null rule), GameObject, Component, Transform, RectTransform.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityStandIn;

namespace UnityEngine
{
    public class Object
    {
        private string _name = "";
        internal bool _destroyed;

        public virtual string name
        {
            get => _name;
            set => _name = value;
        }

        public override string ToString() => name + " (" + GetType().FullName + ")";
        private static bool Dead(Object o) => (object)o == null || o._destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        public static void Destroy(Object obj)
        {
            if (obj) Engine.PendingDestroy.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj) Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.Root()._dontDestroy = true;
        }

        /// <summary>
        /// worldPositionStays is ignored in this stub, and the clone's position is not adjusted. In
        /// Unity, true keeps the clone's world position when it is placed under parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays = false) where T : Object
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            return (T)Cloner.Clone(original, parent);
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static Object FindObjectOfType(Type type) => Find(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => Find(typeof(T)).Cast<T>().ToArray();

        private static IEnumerable<Object> Find(Type type) =>
            Engine.Objects.Where(g => !g._destroyed && g.Live).SelectMany(g => g._components.Cast<Object>().Prepend(g)).Where(type.IsInstanceOfType);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true, _asset, _dontDestroy, _dying;

        public GameObject() : this("New Game Object") { }

        /// <summary>
        /// Every new GameObject here gets a RectTransform as its transform. Unity gives a new
        /// GameObject a plain Transform instead.
        /// </summary>
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(new RectTransform());
            Engine.Objects.Add(this);
            foreach (var type in components) AddComponent(type);
        }

        public Transform transform { get; private set; }
        public GameObject gameObject => this;
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform._parent == null || transform._parent.gameObject.activeInHierarchy);
        internal bool Live => activeInHierarchy && !_dying && !Root()._asset;

        internal GameObject Root()
        {
            var t = transform;
            while (t._parent != null) t = t._parent;
            return t.gameObject;
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Engine.Sync(this);
        }

        internal void Attach(Component c)
        {
            c._gameObject = this;
            if (c is Transform t) transform = t;
            _components.Add(c);
            if (c is MonoBehaviour m) Engine.Behaviours.Add(m);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (var req in type.GetCustomAttributes<RequireComponent>(true))
                if (!req.Type.IsAbstract && GetComponent(req.Type) == null) AddComponent(req.Type);
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is Behaviour b) b.Sync();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => _components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => _components.OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t != null; t = t._parent)
                if ((includeInactive || t.gameObject.activeInHierarchy) && t.gameObject.GetComponent(typeof(T)) is T found)
                    return found;
            return default;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Hierarchy().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g._components.OfType<T>()).ToArray();

        internal List<GameObject> Hierarchy()
        {
            var list = new List<GameObject> { this };
            for (var i = 0; i < list.Count; i++)
                list.InsertRange(i + 1, list[i].transform._children.Select(c => c.gameObject));
            return list;
        }

        public void SendMessage(string methodName, object value = null)
        {
            var found = false;
            foreach (var c in _components.OfType<MonoBehaviour>().ToArray())
            {
                var m = Engine.FindMethod(c.GetType(), methodName, 1) ?? Engine.FindMethod(c.GetType(), methodName, 0);
                if (m == null) continue;
                found = true;
                Engine.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            if (!found) Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        /// <summary>
        /// Only the exact name is matched in this stub. Unity's GameObject.Find also accepts a
        /// path, with parent and child names joined by '/'.
        /// </summary>
        public static GameObject Find(string name) =>
            Engine.Objects.FirstOrDefault(g => !g._destroyed && g.Live && g.name == name);
    }

    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject.transform;

        public override string name
        {
            get => _gameObject.name;
            set => _gameObject.name = value;
        }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => _gameObject.TryGetComponent(out component);
        public T GetComponentInParent<T>(bool includeInactive = false) => _gameObject.GetComponentInParent<T>(includeInactive);
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();

        /// <summary>
        /// position and localPosition are stored separately in this stub, so setting one leaves the
        /// other unchanged. In Unity, each is computed from the other through the parents.
        /// </summary>
        public Vector3 position { get; set; }
        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public int childCount => _children.Count;
        public Transform GetChild(int index) => _children[index];

        public Transform parent
        {
            get => _parent;
            set => SetParent(value);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        /// <summary>
        /// worldPositionStays is ignored here, so no position changes with the new parent. In
        /// Unity, true recomputes the local values to keep the world position; true is also the
        /// default of the one-argument overload.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == _parent) return;
            Link(newParent);
            Engine.Sync(gameObject);
        }

        internal void Link(Transform newParent)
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
            _parent._children.Insert(Math.Clamp(index, 0, _parent._children.Count), this);
        }
    }

    public class RectTransform : Transform
    {
        private Vector2 _sizeDelta, _anchorMin = new Vector2(0.5f, 0.5f), _anchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition { get; set; }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta
        {
            get => _sizeDelta;
            set => Resize(ref _sizeDelta, value);
        }

        public Vector2 anchorMin
        {
            get => _anchorMin;
            set => Resize(ref _anchorMin, value);
        }

        public Vector2 anchorMax
        {
            get => _anchorMax;
            set => Resize(ref _anchorMax, value);
        }

        public Rect rect
        {
            get
            {
                var p = _parent is RectTransform pr ? pr.rect.size : new Vector2(Screen.width, Screen.height);
                var w = p.x * (_anchorMax.x - _anchorMin.x) + _sizeDelta.x;
                var h = p.y * (_anchorMax.y - _anchorMin.y) + _sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        private void Resize(ref Vector2 field, Vector2 value)
        {
            if (field == value) return;
            field = value;
            if (_gameObject != null) Engine.Broadcast("OnRectTransformDimensionsChange", gameObject);
        }
    }
}
