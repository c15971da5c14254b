// Stand-in for UnityEngine's object model (Unity is not served by any registry): objects with Unity's
// null for destroyed ones, game objects, components, transforms, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model. Object keeps a Destroyed flag behind Unity-style null
    /// comparison, game objects own a list of components and a transform, and transforms derive
    /// world position and rotation by walking up their parents. Creation, destruction, activation,
    /// enabling and coroutines are handed to Engine.
    /// </summary>
    public class Object
    {
        internal bool Destroyed, Doomed;

        public string name { get; set; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.Destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => name;

        public static void Destroy(Object obj) => Engine.MarkForDestroy(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            while (go.transform.parent != null) go = go.transform.parent.gameObject;
            go.DontDestroy = true;
        }

        /// <summary>
        /// Each overload casts original to GameObject, so passing a component throws
        /// InvalidCastException here. Unity instead clones the component's game object and returns
        /// the copy of that component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Engine.Clone((GameObject)(Object)original, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)(Object)Engine.Clone((GameObject)(Object)original, parent, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)(Object)Engine.Clone((GameObject)(Object)original, null, (position, rotation));

        /// <summary>
        /// Only the components of active game objects are searched, so T = GameObject gives an
        /// empty array, unlike Unity, which returns the active game objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.Components.OfType<T>()).ToArray();
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    }

    public class ScriptableObject : Object { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal readonly bool Asset;
        internal bool DontDestroy;
        internal bool Active = true;

        public string tag = "Untagged";
        public int layer;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name = "GameObject", params Type[] components)
        {
            this.name = name;
            Asset = Engine.CreatingAssets;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Engine.Attach(this, transform);
            if (!Asset) Engine.Created(this);
            foreach (var type in components.Where(t => t != typeof(RectTransform))) Engine.Add(this, (Component)Activator.CreateInstance(type));
        }

        public bool activeSelf => Active;
        public bool activeInHierarchy => !Asset && !Destroyed && Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (Active == value) return;
            var was = activeInHierarchy;
            Active = value;
            if (!was && activeInHierarchy) Engine.Activate(this);
            else if (was && !activeInHierarchy) Engine.Deactivate(this);
        }

        public bool CompareTag(string t) => tag == t;
        public T AddComponent<T>() where T : Component, new() => Engine.Add(this, new T());
        public T GetComponent<T>() => transform.GetComponent<T>();
        public bool TryGetComponent<T>(out T component) => transform.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public bool CompareTag(string t) => gameObject.tag == t;
        public T GetComponent<T>() => gameObject.Components.OfType<T>().FirstOrDefault();
        public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            void Collect(Transform t)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy) return;
                found.AddRange(t.gameObject.Components.OfType<T>());
                foreach (var child in t.Children) Collect(child);
            }
            Collect(transform);
            return found.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if ((includeInactive || t.gameObject.activeInHierarchy) && t.TryGetComponent(out T c)) return c;
            }
            return default;
        }
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> Children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get => _parent; set => SetParent(value); }
        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => Children.Count;

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            var (pos, rot) = (position, rotation);
            _parent?.Children.Remove(this);
            _parent = p;
            p?.Children.Add(this);
            // Only position and rotation are restored, and localScale is left as it was, unlike
            // Unity, which also adjusts the local scale to keep the world scale.
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
        }

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => _parent == null ? localRotation : _parent.rotation * localRotation;
            set => localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Vector3 TransformPoint(Vector3 p)
        {
            var inParent = localPosition + localRotation * Vector3.Scale(localScale, p);
            return _parent == null ? inParent : _parent.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var inParent = _parent == null ? p : _parent.InverseTransformPoint(p);
            var v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
            return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
        }
    }

    /// <summary>A UI object's transform: a rectangle of sizeDelta centred on its pivot.</summary>
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool _enabled = true;
        internal bool Awoken, Enabled, Started;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                Engine.EnabledChanged(this);
            }
        }

        public bool isActiveAndEnabled => Enabled;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartRoutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.Routines.Remove(routine);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator Routine;
        internal MonoBehaviour Owner;
        internal int Frame;
        internal bool AtEndOfFrame;
        internal Func<bool> Ready;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) => Seconds = seconds;
    }

    /// <summary>
    /// Unity's WaitForSecondsRealtime and WaitUntil derive from CustomYieldInstruction and can be
    /// stepped as an IEnumerator. These two derive from nothing.
    /// </summary>
    public sealed class WaitForSecondsRealtime
    {
        internal readonly float Seconds;
        public WaitForSecondsRealtime(float time) => Seconds = time;
    }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> Predicate;
        public WaitUntil(Func<bool> predicate) => Predicate = predicate;
    }
}
