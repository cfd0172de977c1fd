// Stand-in for the game engine's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour):
// lifecycle messages, SendMessage, deferred Destroy (a destroyed object equals null) and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool mDestroyed;
        string mName = "";

        public virtual string name { get { return mName; } set { mName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool lA = a is null || a.mDestroyed, lB = b is null || b.mDestroyed;
            return lA || lB ? lA && lB : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return o is Object && this == (Object)o; }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        /// <summary>Takes effect at the end of the frame, or after t seconds.</summary>
        public static void Destroy(Object obj, float t) { if (!(obj is null)) Engine.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { if (!(obj is null)) Engine.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject lObject = obj as GameObject ?? (obj as Component)?.gameObject;
            if (lObject != null) lObject.transform.root.gameObject.mDontDestroy = true;
        }
        public static Object Instantiate(Object original) { return Engine.Instantiate(original, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Engine.Instantiate(original, Tuple.Create(position, rotation));
        }
        /// <summary>The array is of the asked type, so callers may cast it.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            // Only components on active objects are gathered, so asking for a type that is not a
            // Component, such as GameObject or Material, gives an empty array here, while Unity
            // also finds loaded objects of those types.
            Component[] lFound = Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.mComponents)
                .Where(c => type.IsInstanceOfType(c) && !c.mDestroyed).ToArray();
            var lResult = (Object[])Array.CreateInstance(type, lFound.Length);
            Array.Copy(lFound, lResult, lFound.Length);
            return lResult;
        }
        public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mDontDestroy;
        internal bool mIsAsset;
        Transform mTransform;

        public int layer;
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            Engine.Objects.Add(this);
            mTransform = new Transform { mGameObject = this, mAwoken = true };
            mComponents.Add(mTransform);
        }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type lType in components) AddComponent(lType);
        }

        public Transform transform { get { return mTransform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get { return mActiveSelf && !mDestroyed && (mTransform.parent is null || mTransform.parent.gameObject.activeInHierarchy); }
        }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value) return;
            bool lWas = activeInHierarchy;
            mActiveSelf = value;
            if (lWas != activeInHierarchy) Engine.ActiveChanged(this, !lWas);
        }
        public void SetActiveRecursively(bool state)
        {
            foreach (Transform lChild in transform.Cast<Transform>().ToArray()) lChild.gameObject.SetActiveRecursively(state);
            SetActive(state);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent lRequire in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type lNeed in new[] { lRequire.m_Type0, lRequire.m_Type1 })
                    if (lNeed != null && GetComponent(lNeed) == null) AddComponent(lNeed);
            Component lComponent = (Component)Activator.CreateInstance(type, true);
            lComponent.mGameObject = this;
            mComponents.Add(lComponent);
            if (activeInHierarchy && !mIsAsset) Engine.Wake(lComponent);
            return lComponent;
        }

        public Component GetComponent(Type type) { return mComponents.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.mDestroyed); }
        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component[] GetComponents(Type type) { return mComponents.Where(c => type.IsInstanceOfType(c) && !c.mDestroyed).ToArray(); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var lResult = new List<Component>();
            CollectComponents(type, includeInactive, lResult);
            return lResult.ToArray();
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component
        {
            return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        }
        public Component GetComponentInChildren(Type type) { return GetComponentsInChildren(type).FirstOrDefault(); }
        public T GetComponentInChildren<T>() where T : Component { return (T)GetComponentInChildren(typeof(T)); }
        void CollectComponents(Type type, bool includeInactive, List<Component> result)
        {
            if (!includeInactive && !activeInHierarchy && !mIsAsset) return;
            result.AddRange(GetComponents(type));
            foreach (Transform lChild in transform) lChild.gameObject.CollectComponents(type, includeInactive, result);
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.Send(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object value) { BroadcastMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options)
        {
            bool lReceived = false;
            foreach (Transform lTransform in GetComponentsInChildren<Transform>())
                lReceived |= Engine.Send(lTransform.gameObject, methodName, value);
            if (!lReceived && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        /// <summary>Finds an active object by name, or by a path such as "A/B".</summary>
        public static GameObject Find(string name)
        {
            string[] lPath = name.Trim('/').Split('/');
            foreach (GameObject lObject in Engine.Objects.ToArray())
            {
                if (!lObject.activeInHierarchy || lObject.name != lPath[lPath.Length - 1]) continue;
                Transform lTransform = lObject.transform;
                bool lMatch = true;
                for (int i = lPath.Length - 2; i >= 0 && lMatch; i--)
                {
                    lTransform = lTransform.parent;
                    lMatch = lTransform != null && lTransform.name == lPath[i];
                }
                if (lMatch && (!name.StartsWith("/") || lTransform.parent == null)) return lObject;
            }
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            // A tag that is not defined gives an empty array in this stub, unlike Unity, which
            // throws a UnityException.
            return Engine.Objects.Where(o => o.activeInHierarchy && o.tag == tag).ToArray();
        }
        public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;
        internal bool mAwoken;

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.transform; } }
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
        public bool CompareTag(string tag) { return mGameObject.tag == tag; }

        public T GetComponent<T>() where T : Component { return mGameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>() where T : Component { return mGameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) where T : Component { return mGameObject.GetComponentsInChildren<T>(includeInactive); }

        public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { mGameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessage(methodName, value, options); }
        public void SendMessage(string methodName, SendMessageOptions options) { mGameObject.SendMessage(methodName, options); }
        public void BroadcastMessage(string methodName) { mGameObject.BroadcastMessage(methodName); }
        public void BroadcastMessage(string methodName, object value) { mGameObject.BroadcastMessage(methodName, value); }
        public void BroadcastMessage(string methodName, object value, SendMessageOptions options) { mGameObject.BroadcastMessage(methodName, value, options); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { mGameObject.BroadcastMessage(methodName, options); }

        public Camera camera { get { return GetComponent<Camera>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

        /// <summary>Per-frame work of an engine component (animation time, physics), run by the frame loop.</summary>
        internal virtual void EngineUpdate() { }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value) return;
                mEnabled = value;
                if (mAwoken && !mDestroyed && mGameObject.activeInHierarchy) Engine.Call(this, value ? "OnEnable" : "OnDisable");
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mStarted;

        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1); }
        public void CancelInvoke() { Engine.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Engine.CancelInvoke(this, methodName); }
        public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
        public static void print(object message) { Debug.Log(message); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        /// <summary>
        /// Unity's attribute also has a constructor taking a third required type; this stub keeps
        /// only two, and AddComponent adds only m_Type0 and m_Type1.
        /// </summary>
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal bool mDone;
        internal float mResumeTime;
        internal int mFrame;
    }

    public class TextAsset : Object
    {
        /// <summary>
        /// Settable here; in Unity TextAsset.text is read-only and comes from the asset's contents.
        /// </summary>
        public string text { get; set; }
    }
}
