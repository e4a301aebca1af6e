// Engine stand-in: Unity's object model (Object, GameObject, Component, Behaviour).
// Objects live in Engine's scene list; Engine runs their messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public class Object
    {
        static int _nextId = 1;
        int _id = _nextId++;
        string _name = string.Empty;
        internal bool _destroyed;

        public HideFlags hideFlags;

        public virtual string name { get { return _name; } set { _name = value; } }

        public int GetInstanceID() { return _id; }

        internal void NewId() { _id = _nextId++; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public override bool Equals(object o)
        {
            if (o == null) return IsNull(this);
            return ReferenceEquals(this, o);
        }

        public override int GetHashCode() { return _id; }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Clone(original, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, null); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t, false); }

        public static void DestroyImmediate(Object obj) { Engine.Destroy(obj, 0f, true); }

        /// <summary>
        /// The allowDestroyingAssets flag is ignored, so an asset is destroyed the same way as a
        /// scene object. Unity refuses to destroy an asset unless that flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }

        public static void DontDestroyOnLoad(Object target) { Engine.KeepOnLoad(target); }

        public static Object FindObjectOfType(Type type)
        {
            Object[] all = FindObjectsOfType(type);
            return all.Length > 0 ? all[0] : null;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        /// <summary>
        /// The array's element type is the asked type, so callers may cast it.
        /// </summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = Engine.FindObjects(type);
            Array array = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) array.SetValue(found[i], i);
            return (Object[])array;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal Transform _transform;
        internal bool _activeSelf = true;
        internal bool _isAsset;
        internal bool _keepOnLoad;

        public string tag = "Untagged";
        public int layer;
        public bool isStatic;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _isAsset = Engine.AssetMode;
            _transform = new Transform();
            _transform._go = this;
            _components.Add(_transform);
            Engine.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        public Transform transform { get { return _transform; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return _activeSelf; } }

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t._parent)
                    if (!t._go._activeSelf) return false;
                return !_destroyed;
            }
        }

        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Engine.Refresh(this);
        }

        public void SetActiveRecursively(bool value)
        {
            _activeSelf = value;
            foreach (Transform child in _transform._children.ToArray()) child._go.SetActiveRecursively(value);
            Engine.Refresh(this);
        }

        /// <summary>
        /// Tags are not checked against a list of defined tags here, so an unknown tag just
        /// compares unequal. Unity reports an undefined tag as an error.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            // A second Transform, or a type marked DisallowMultipleComponent that is already
            // present, is added here without complaint. Unity refuses both with an error.
            Component c = (Component)Activator.CreateInstance(type, true);
            c._go = this;
            _components.Add(c);
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (needed != null && GetComponent(needed) == null) AddComponent(needed);
            }
            Engine.Refresh(this);
            return c;
        }

        public Component AddComponent(string className) { return AddComponent(Engine.FindType(className)); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in _components)
                if (!c._destroyed && c.GetType().Name == type) return c;
            return null;
        }

        public T[] GetComponents<T>() { return (T[])GetComponents(typeof(T), false).ToArray(typeof(T)); }

        public Component[] GetComponents(Type type) { return (Component[])GetComponents(type, false).ToArray(type); }

        internal ArrayList GetComponents(Type type, bool inChildren, bool includeInactive = true)
        {
            ArrayList list = new ArrayList();
            Collect(type, inChildren, includeInactive, list);
            return list;
        }

        void Collect(Type type, bool inChildren, bool includeInactive, ArrayList list)
        {
            if (inChildren && !includeInactive && !activeInHierarchy) return;
            foreach (Component c in _components)
                if (!c._destroyed && type.IsInstanceOfType(c)) list.Add(c);
            if (!inChildren) return;
            foreach (Transform child in _transform._children) child._go.Collect(type, true, includeInactive, list);
        }

        public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }

        public Component GetComponentInChildren(Type type)
        {
            ArrayList list = GetComponents(type, true, false);
            return list.Count > 0 ? (Component)list[0] : null;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return (T[])GetComponents(typeof(T), true, includeInactive).ToArray(typeof(T));
        }

        public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            return (Component[])GetComponents(type, true, includeInactive).ToArray(type);
        }

        public T GetComponentInParent<T>()
        {
            // This stub also searches inactive objects in the parent chain. Unity's
            // GetComponentInParent without arguments returns only components on active
            // GameObjects.
            for (Transform t = _transform; t != null; t = t._parent)
            {
                Component c = t._go.GetComponent(typeof(T));
                if (c != null) return (T)(object)c;
            }
            return default(T);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.SendMessage(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The options argument is ignored here, so a missing receiver is never reported. Unity
            // logs an error for it under RequireReceiver.
            for (Transform t = _transform; t != null; t = t._parent) Engine.SendMessage(t._go, methodName, value);
        }

        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            // The result of each send is dropped, so no error is logged when nothing receives the
            // message, even with RequireReceiver. Unity logs one in that case.
            Engine.SendMessage(this, methodName, value);
            foreach (Transform child in _transform._children.ToArray()) child._go.BroadcastMessage(methodName, value, options);
        }

        public static GameObject Find(string name) { return Engine.Find(name); }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] all = FindGameObjectsWithTag(tag);
            return all.Length > 0 ? all[0] : null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.FindWithTag(tag); }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
    }

    public class Component : Object
    {
        internal GameObject _go;
        internal bool _awoken;
        internal bool _live;
        internal bool _started;

        public GameObject gameObject { get { return _go; } }
        public Transform transform { get { return _go == null ? null : _go._transform; } }

        public override string name { get { return _go.name; } set { _go.name = value; } }
        public string tag { get { return _go.tag; } set { _go.tag = value; } }

        public bool CompareTag(string t) { return _go.tag == t; }

        public T GetComponent<T>() { return _go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return _go.GetComponent(type); }
        public Component GetComponent(string type) { return _go.GetComponent(type); }
        public T[] GetComponents<T>() { return _go.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return _go.GetComponents(type); }
        public T GetComponentInChildren<T>() { return _go.GetComponentInChildren<T>(); }
        public Component GetComponentInChildren(Type type) { return _go.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return _go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return _go.GetComponentsInChildren<T>(includeInactive); }
        public Component[] GetComponentsInChildren(Type type) { return _go.GetComponentsInChildren(type); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive) { return _go.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return _go.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { _go.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { _go.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { _go.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { _go.SendMessage(methodName, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            _go.BroadcastMessage(methodName, value, options);
        }

        public Renderer renderer { get { return _go.renderer; } }
        public Collider collider { get { return _go.collider; } }
        public Rigidbody rigidbody { get { return _go.rigidbody; } }
        public Camera camera { get { return _go.camera; } }
        public AudioSource audio { get { return _go.audio; } }
        public Light light { get { return _go.light; } }
        public ParticleSystem particleSystem { get { return _go.particleSystem; } }
        public ParticleEmitter particleEmitter { get { return _go.particleEmitter; } }
        public Animation animation { get { return _go.GetComponent<Animation>(); } }
    }

    public class MissingComponentException : Exception
    {
        public MissingComponentException(string message) : base(message) { }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (_go != null) Engine.Refresh(_go);
            }
        }

        public bool isActiveAndEnabled { get { return _enabled && _go != null && _go.activeInHierarchy; } }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float _seconds;
        public WaitForSeconds(float seconds) { _seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal IEnumerator _routine;
        internal MonoBehaviour _owner;
        internal string _name;
        internal bool _done;
        internal object _waitingFor;
        internal float _resumeAt;
        internal int _startedFrame;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool _done;
        public bool isDone { get { return _done; } }
        /// <summary>
        /// Progress here jumps straight from 0 to 1. Unity reports values in between while loading
        /// and holds at 0.9 while allowSceneActivation is false.
        /// </summary>
        public float progress { get { return _done ? 1f : 0f; } }
        public bool allowSceneActivation = true;
        public int priority;
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout = true;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            if (m == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            object[] args = m.GetParameters().Length == 1 ? new[] { value } : new object[0];
            return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
        }

        public Coroutine StartCoroutine_Auto(IEnumerator routine) { return StartCoroutine(routine); }

        public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, methodName); }

        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutine(this, routine); }

        public void StopCoroutine(Coroutine routine) { if (routine != null) Engine.StopCoroutine(this, routine._routine); }

        public void StopAllCoroutines() { Engine.StopCoroutines(this, null); }

        public void Invoke(string methodName, float time) { Engine.Invoke(this, methodName, time, -1f); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.Invoke(this, methodName, time, repeatRate); }

        public void CancelInvoke() { Engine.CancelInvoke(this, null); }

        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }

        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }

        public bool IsInvoking() { return Engine.IsInvoking(this, null); }
    }
}
