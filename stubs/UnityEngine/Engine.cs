// Stand-in for the game engine's player loop. Not an engine API: the host and the tests drive it (Reset, RegisterScene,
// LoadScene, Step). It keeps the scene's objects, sends the lifecycle messages, runs coroutines and invokes, and
// carries out deferred destroys and level loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> Objects = new List<GameObject>();
        static readonly List<Tuple<Object, float>> sDestroyQueue = new List<Tuple<Object, float>>();
        static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> sInvokes = new List<InvokeEntry>();
        static readonly Dictionary<string, Action> sScenes = new Dictionary<string, Action>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> sMethods = new Dictionary<Tuple<Type, string>, MethodInfo>();
        static string sPendingLevel;

        class InvokeEntry { public MonoBehaviour Owner; public string Method; public float Time; public float Repeat; }

        /// <summary>Messages logged through Debug since the last Reset.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Set by Application.Quit: the host stops running frames.</summary>
        public static bool IsQuit { get; private set; }
        public static string LoadedLevel { get; private set; } = "";

        /// <summary>Empties the world, as a new start would: every object is destroyed; queues, scenes, resources, input,
        /// clock, the phone's calls and unsaved PlayerPrefs start anew.</summary>
        public static void Reset()
        {
            foreach (GameObject lObject in Objects.ToArray()) if (lObject.transform.parent is null) DestroyNow(lObject);
            Objects = new List<GameObject>();
            sDestroyQueue.Clear();
            sCoroutines.Clear();
            sInvokes.Clear();
            sScenes.Clear();
            sPendingLevel = null;
            Log.Clear();
            IsQuit = false;
            LoadedLevel = "";
            Time.Reset();
            Input.Reset();
            PlayerPrefs.FilePath = PlayerPrefs.FilePath;
            Resources.sAssets.Clear();
            AndroidJNI.Calls.Clear();
            GUI.color = Color.white;
        }

        public static void RegisterScene(string name, Action build) { sScenes[name] = build; }

        /// <summary>Destroys every object not kept with DontDestroyOnLoad, then builds the named scene.</summary>
        public static void LoadScene(string name)
        {
            if (!sScenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject lObject in Objects.ToArray())
                if (lObject.transform.parent is null && !lObject.transform.root.gameObject.mDontDestroy) DestroyNow(lObject);
            LoadedLevel = name;
            sScenes[name]();
        }

        internal static void RequestLevel(string name) { sPendingLevel = name; }

        /// <summary>Turns a root object made inactive into a prefab: out of the scene, active, never woken.</summary>
        public static GameObject MakePrefab(GameObject root)
        {
            foreach (Transform lTransform in root.GetComponentsInChildren<Transform>(true))
            {
                lTransform.gameObject.mIsAsset = true;
                Objects.Remove(lTransform.gameObject);
            }
            root.mActiveSelf = true;
            return root;
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.Advance();
            Input.BeginFrame();
            CallStarts();
            // FixedUpdate and the physics step run exactly once per frame here. Unity runs them as
            // many times as fixed timesteps fit into the elapsed time, which can be zero or
            // several times in one frame.
            Broadcast("FixedUpdate");
            Physics.Step();
            CallStarts();
            Broadcast("Update");
            RunInvokes();
            RunCoroutines();
            foreach (Component lComponent in ActiveComponents()) lComponent.EngineUpdate();
            Broadcast("LateUpdate");
            GUI.BeginFrame();
            // OnGUI is sent once per frame here. Unity sends it at least twice per frame, once for
            // layout and once for repaint, plus once for each input event.
            Broadcast("OnGUI");
            RunDestroys();
            if (sPendingLevel != null)
            {
                string lLevel = sPendingLevel;
                sPendingLevel = null;
                LoadScene(lLevel);
            }
        }

        public static void Step(int frames) { for (int i = 0; i < frames && !IsQuit; i++) Step(); }

        /// <summary>Runs the frames of the given seconds of game time, unpaced.</summary>
        public static void Run(float seconds) { Step(Mathf.CeilToInt(seconds / Time.deltaTime - 1e-3f)); }

        /// <summary>OnApplicationQuit to every behaviour; PlayerPrefs are written, as the engine does on quit.</summary>
        internal static void Quit()
        {
            foreach (MonoBehaviour lBehaviour in Objects.SelectMany(o => o.mComponents).OfType<MonoBehaviour>().ToArray())
                Call(lBehaviour, "OnApplicationQuit");
            PlayerPrefs.Save();
            IsQuit = true;
        }

        /// <summary>Sends OnApplicationPause to every behaviour.</summary>
        public static void Pause(bool pause)
        {
            foreach (MonoBehaviour lBehaviour in Objects.SelectMany(o => o.mComponents).OfType<MonoBehaviour>().ToArray())
                Call(lBehaviour, "OnApplicationPause", pause, true);
        }

        static IEnumerable<Component> ActiveComponents()
        {
            return Objects.ToArray().Where(o => o.activeInHierarchy).SelectMany(o => o.mComponents.ToArray());
        }

        static void Broadcast(string message)
        {
            foreach (Component lComponent in ActiveComponents())
            {
                var lBehaviour = lComponent as MonoBehaviour;
                if (lBehaviour is null || !lBehaviour.mAwoken || !lBehaviour.mStarted || lBehaviour.mDestroyed || !lBehaviour.enabled) continue;
                if (!lBehaviour.gameObject.activeInHierarchy) continue;
                Call(lBehaviour, message);
            }
        }

        static void CallStarts()
        {
            foreach (Component lComponent in ActiveComponents())
            {
                var lBehaviour = lComponent as MonoBehaviour;
                if (lBehaviour is null || lBehaviour.mStarted || !lBehaviour.mAwoken || lBehaviour.mDestroyed || !lBehaviour.enabled) continue;
                if (!lBehaviour.gameObject.activeInHierarchy) continue;
                lBehaviour.mStarted = true;
                object lResult = CallReturn(lBehaviour, "Start", null);
                if (lResult is IEnumerator) StartCoroutine(lBehaviour, (IEnumerator)lResult);
            }
        }

        //------------------------------------------------------------------------------
        // Lifecycle

        /// <summary>Awake then OnEnable, for a component of an object active in the hierarchy.</summary>
        internal static void Wake(Component component)
        {
            if (component.mAwoken || component.mDestroyed) return;
            component.mAwoken = true;
            Call(component, "Awake");
            var lBehaviour = component as Behaviour;
            if (lBehaviour != null && lBehaviour.enabled && !lBehaviour.mDestroyed && lBehaviour.gameObject.activeInHierarchy) Call(lBehaviour, "OnEnable");
        }

        internal static void ActiveChanged(GameObject root, bool active)
        {
            foreach (GameObject lObject in Subtree(root))
            {
                if (lObject.mIsAsset) continue;
                foreach (Component lComponent in lObject.mComponents.ToArray())
                {
                    if (lObject.activeInHierarchy != active) break;
                    if (active)
                    {
                        if (!lComponent.mAwoken) Wake(lComponent);
                        else if (lComponent is Behaviour && ((Behaviour)lComponent).enabled) Call(lComponent, "OnEnable");
                    }
                    else
                    {
                        if (lComponent.mAwoken && lComponent is Behaviour && ((Behaviour)lComponent).enabled) Call(lComponent, "OnDisable");
                        if (lComponent is MonoBehaviour) StopCoroutines((MonoBehaviour)lComponent);
                    }
                }
            }
        }

        /// <summary>The object and its descendants whose own active flags let them follow it.</summary>
        static List<GameObject> Subtree(GameObject root)
        {
            var lResult = new List<GameObject> { root };
            foreach (Transform lChild in root.transform.Children.ToArray())
                if (lChild.gameObject.mActiveSelf) lResult.AddRange(Subtree(lChild.gameObject));
            return lResult;
        }

        internal static void QueueDestroy(Object obj, float t) { sDestroyQueue.Add(Tuple.Create(obj, Time.time + t)); }

        static void RunDestroys()
        {
            foreach (var lEntry in sDestroyQueue.ToArray())
            {
                if (lEntry.Item2 > Time.time + 1e-4f) continue;
                sDestroyQueue.Remove(lEntry);
                DestroyNow(lEntry.Item1);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.mDestroyed) return;
            var lObject = obj as GameObject;
            var lComponent = obj as Component;
            if (lObject != null)
            {
                foreach (Transform lChild in lObject.transform.Children.ToArray()) DestroyNow(lChild.gameObject);
                bool lActive = lObject.activeInHierarchy;
                foreach (Component lEach in lObject.mComponents.ToArray()) DestroyComponent(lEach, lActive);
                if (!(lObject.transform.parent is null)) lObject.transform.parent.Children.Remove(lObject.transform);
                lObject.mDestroyed = true;
                Objects.Remove(lObject);
            }
            else if (lComponent != null)
            {
                if (lComponent is Transform) { DestroyNow(lComponent.gameObject); return; }
                DestroyComponent(lComponent, lComponent.gameObject.activeInHierarchy);
                lComponent.gameObject.mComponents.Remove(lComponent);
            }
            else obj.mDestroyed = true;
        }

        static void DestroyComponent(Component component, bool active)
        {
            if (component.mDestroyed) return;
            if (component.mAwoken)
            {
                if (active && component is Behaviour && ((Behaviour)component).enabled) Call(component, "OnDisable");
                Call(component, "OnDestroy");
            }
            component.mDestroyed = true;
            if (component is MonoBehaviour) StopCoroutines((MonoBehaviour)component);
        }

        //------------------------------------------------------------------------------
        // Messages

        /// <summary>The method of that name on the most derived type that has one, private ones included.</summary>
        static MethodInfo FindMethod(Type type, string name)
        {
            var lKey = Tuple.Create(type, name);
            MethodInfo lMethod;
            if (sMethods.TryGetValue(lKey, out lMethod)) return lMethod;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && lMethod == null; t = t.BaseType)
                lMethod = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    .OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            return sMethods[lKey] = lMethod;
        }

        internal static bool Call(Component component, string name) { return Call(component, name, null, false); }

        internal static bool Call(Component component, string name, object value, bool hasValue)
        {
            MethodInfo lMethod = FindMethod(component.GetType(), name);
            if (lMethod == null) return false;
            Invoke(component, lMethod, value);
            return true;
        }

        internal static object CallReturn(Component component, string name, object value)
        {
            MethodInfo lMethod = FindMethod(component.GetType(), name);
            return lMethod == null ? null : Invoke(component, lMethod, value);
        }

        static object Invoke(Component component, MethodInfo method, object value)
        {
            try
            {
                return method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
                if (ThrowExceptions) throw e.InnerException;
                return null;
            }
        }

        /// <summary>When set (the tests), an exception in a script stops the run instead of being logged.</summary>
        public static bool ThrowExceptions;

        /// <summary>SendMessage to every component of an active object; true when one received it.</summary>
        internal static bool Send(GameObject target, string name, object value)
        {
            if (!target.activeInHierarchy) return false;
            bool lReceived = false;
            foreach (Component lComponent in target.mComponents.ToArray())
                if (lComponent is MonoBehaviour && !lComponent.mDestroyed) lReceived |= Call(lComponent, name, value, true);
            return lReceived;
        }

        //------------------------------------------------------------------------------
        // Coroutines and invokes

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var lCoroutine = new Coroutine { mOwner = owner, mRoutine = routine };
            if (routine == null) { lCoroutine.mDone = true; return lCoroutine; }
            sCoroutines.Add(lCoroutine);
            Resume(lCoroutine);
            return lCoroutine;
        }

        static void Resume(Coroutine coroutine)
        {
            coroutine.mFrame = Time.frameCount;
            bool lNext;
            try { lNext = coroutine.mRoutine.MoveNext(); }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                if (ThrowExceptions) throw;
                lNext = false;
            }
            if (!lNext) { coroutine.mDone = true; sCoroutines.Remove(coroutine); return; }
            var lWait = coroutine.mRoutine.Current as WaitForSeconds;
            if (lWait != null) coroutine.mResumeTime = Time.time + lWait.mSeconds;
        }

        static bool IsWaiting(Coroutine coroutine)
        {
            object lCurrent = coroutine.mRoutine.Current;
            if (lCurrent is WaitForSeconds) return Time.time + 1e-4f < coroutine.mResumeTime;
            if (lCurrent is Coroutine) return !((Coroutine)lCurrent).mDone;
            if (lCurrent is IAsyncWait) return !((IAsyncWait)lCurrent).isDone;
            // Any other yielded value resumes the coroutine on the next frame, after Update. Unity
            // treats WaitForEndOfFrame and WaitForFixedUpdate differently, resuming them at the
            // end of the same frame or after the next FixedUpdate.
            return false;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine lCoroutine in sCoroutines.ToArray())
            {
                if (lCoroutine.mDone || lCoroutine.mFrame == Time.frameCount || IsWaiting(lCoroutine)) continue;
                if (lCoroutine.mOwner == null || !lCoroutine.mOwner.gameObject.activeInHierarchy) { StopCoroutine(lCoroutine); continue; }
                Resume(lCoroutine);
            }
        }

        static void StopCoroutine(Coroutine coroutine)
        {
            coroutine.mDone = true;
            sCoroutines.Remove(coroutine);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine lCoroutine in sCoroutines.ToArray())
                if (ReferenceEquals(lCoroutine.mOwner, owner)) StopCoroutine(lCoroutine);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            sInvokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            sInvokes.RemoveAll(i => ReferenceEquals(i.Owner, owner) && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return sInvokes.Any(i => ReferenceEquals(i.Owner, owner) && i.Method == method);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry lEntry in sInvokes.ToArray())
            {
                if (lEntry.Time > Time.time + 1e-4f) continue;
                if (lEntry.Owner == null) { sInvokes.Remove(lEntry); continue; }
                if (lEntry.Repeat > 0) lEntry.Time += lEntry.Repeat; else sInvokes.Remove(lEntry);
                Call(lEntry.Owner, lEntry.Method);
            }
        }

        //------------------------------------------------------------------------------
        // Instantiate

        internal static Object Instantiate(Object original, Tuple<Vector3, Quaternion> placement)
        {
            GameObject lSource = original as GameObject ?? ((Component)original).gameObject;
            var lMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject lClone = CloneTree(lSource, lMap);
            lClone.name = lSource.name + "(Clone)";
            lClone.transform.localPosition = placement == null ? lSource.transform.position : placement.Item1;
            lClone.transform.localRotation = placement == null ? lSource.transform.rotation : placement.Item2;
            lClone.transform.localScale = lSource.transform.localScale;
            foreach (var lPair in lMap.ToArray())
                if (lPair.Key is Component && !(lPair.Key is Transform)) CopyFields(lPair.Key, lPair.Value, lMap);
            lClone.SetActive(lSource.mActiveSelf);
            return lMap[original] as Object;
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var lClone = new GameObject(source.name);
            lClone.mActiveSelf = false;
            lClone.tag = source.tag;
            lClone.layer = source.layer;
            map[source] = lClone;
            map[source.transform] = lClone.transform;
            lClone.transform.localPosition = source.transform.localPosition;
            lClone.transform.localRotation = source.transform.localRotation;
            lClone.transform.localScale = source.transform.localScale;
            foreach (Component lComponent in source.mComponents)
            {
                if (lComponent is Transform) continue;
                Component lNew = (Component)Activator.CreateInstance(lComponent.GetType(), true);
                lNew.mGameObject = lClone;
                lClone.mComponents.Add(lNew);
                map[lComponent] = lNew;
            }
            foreach (Transform lChild in source.transform.Children)
            {
                GameObject lChildClone = CloneTree(lChild.gameObject, map);
                lChildClone.transform.SetParent(lClone.transform, false);
                lChildClone.mActiveSelf = lChild.gameObject.mActiveSelf;
            }
            return lClone;
        }

        /// <summary>
        /// A script's serialized fields (public or [SerializeField]); every field of an engine component below Component.
        /// </summary>
        static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            bool lIsEngine = source.GetType().Namespace == "UnityEngine";
            for (Type t = source.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo lField in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool lSerialized = (lField.IsPublic || lField.IsDefined(typeof(SerializeField), false)) && !lField.IsNotSerialized && !lField.IsInitOnly;
                    if (lIsEngine || t.Namespace == "UnityEngine" || lSerialized)
                        lField.SetValue(target, CloneValue(lField.GetValue(source), map));
                }
            }
            if (source is Behaviour) ((Behaviour)target).enabled = ((Behaviour)source).enabled;
        }

        static object CloneValue(object value, Dictionary<object, object> map)
        {
            // Strings and delegates pass to the clone by reference, so a delegate in a script
            // field reaches the clone still bound to the original's targets. Unity does not
            // serialize plain delegate fields, so its clone keeps their initial value.
            if (value == null || value is string || value is Delegate || value.GetType().IsPrimitive || value.GetType().IsEnum) return value;
            object lMapped;
            if (map.TryGetValue(value, out lMapped)) return lMapped;
            if (value is Object) return value;
            Type lType = value.GetType();
            if (lType.IsArray)
            {
                var lSource = (Array)value;
                var lArray = Array.CreateInstance(lType.GetElementType(), lSource.Length);
                map[value] = lArray;
                for (int i = 0; i < lSource.Length; i++) lArray.SetValue(CloneValue(lSource.GetValue(i), map), i);
                return lArray;
            }
            if (lType.IsGenericType && lType.GetGenericTypeDefinition() == typeof(List<>))
            {
                var lList = (IList)Activator.CreateInstance(lType);
                map[value] = lList;
                foreach (object lItem in (IList)value) lList.Add(CloneValue(lItem, map));
                return lList;
            }
            if (lType.IsValueType || lType.IsSerializable || lType.Namespace == "UnityEngine")
            {
                object lCopy = lType.IsValueType ? value : Activator.CreateInstance(lType, true);
                if (!lType.IsValueType) map[value] = lCopy;
                foreach (FieldInfo lField in lType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    lField.SetValue(lCopy, CloneValue(lField.GetValue(value), map));
                return lCopy;
            }
            // An instance of a class that is not a value type, not [Serializable] and not an
            // engine type ends up shared between the original and the clone here. Unity does not
            // serialize such a field, so its clone keeps what its own field initializer gave.
            return value;
        }
    }

    /// <summary>What a coroutine may wait on until it is done (WWW, AsyncOperation).</summary>
    internal interface IAsyncWait
    {
        bool isDone { get; }
    }
}
