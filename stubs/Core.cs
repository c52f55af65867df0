// Stand-in for the Unity engine's object model and player loop. It is not the engine: it keeps
// objects, components, their lifecycle, coroutines, invokes and deferred destruction in plain
// lists, and runs one frame when the host asks for it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && destroyed;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            // Only the name is given here. Unity adds the type in parentheses after it.
            return name;
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, null);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Instantiate(original, parent, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            // The rotation is dropped here. Unity applies it to the copy.
            return (T)Cloner.Instantiate(original, null, position);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (!(obj is null))
            {
                Engine.pendingDestroys.Add(new Engine.PendingDestroy { target = obj, time = t });
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject { get { return owner; } }

        public Transform transform { get { return owner.transform; } }

        public string tag
        {
            get { return owner.tag; }
            // Any string is taken as a tag here. Unity throws for a tag that is not defined in the
            // project.
            set { owner.tag = value; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        [NonSerialized] private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (this is MonoBehaviour mb && owner.activeInHierarchy && !Engine.loading)
                {
                    if (value)
                    {
                        Engine.Enable(mb);
                    }
                    else
                    {
                        Engine.Disable(mb);
                    }
                }
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;
        [NonSerialized] internal bool enableCalled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!owner.activeInHierarchy || destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Step(true);
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Engine.coroutines)
            {
                if (c.owner == this && c.root == routine)
                {
                    c.done = true;
                }
            }
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }

        public void Invoke(string methodName, float time)
        {
            Engine.invokes.Add(new Engine.PendingInvoke { owner = this, method = methodName, time = time });
        }
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isActive = true;
        [NonSerialized] internal bool activeCached;
        [NonSerialized] internal bool isPrefab;
        [NonSerialized] internal string tag = "Untagged";
        [NonSerialized] private readonly RectTransform rect;

        internal GameObject(string name, bool prefab = false)
        {
            this.name = name;
            isPrefab = prefab;
            // Every object gets a RectTransform here, so casting transform to RectTransform never
            // fails. In Unity only UI objects have one.
            rect = new RectTransform { owner = this };
            components.Add(rect);
            if (!prefab)
            {
                Engine.objects.Add(this);
            }
        }

        public Transform transform { get { return rect; } }

        public bool activeSelf { get { return isActive; } }

        internal bool activeInHierarchy
        {
            get { return isActive && !destroyed && (rect.parentTransform == null || rect.parentTransform.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (isActive == value)
            {
                return;
            }
            isActive = value;
            Engine.RefreshActive(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    return t;
                }
            }
            return default(T);
        }

        internal T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            Serialization.FillDefaults(c, 0);
            components.Add(c);
            if (c is MonoBehaviour mb && !isPrefab && !Engine.loading && activeInHierarchy)
            {
                Engine.Activate(mb);
            }
            return c;
        }
    }

    public class Transform : Component
    {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] private Vector3 local;
        [NonSerialized] private Vector3 scale = new Vector3(1, 1, 1);

        public Vector3 localPosition
        {
            get { return local; }
            set { local = value; }
        }

        public Vector3 position
        {
            // The world position is only the parents' positions added up, ignoring their scale and
            // rotation. Unity transforms the local position through both.
            get { return parentTransform == null ? local : parentTransform.position + local; }
            set { local = parentTransform == null ? value : value + parentTransform.position * -1f; }
        }

        public Vector3 localScale
        {
            get { return scale; }
            set { scale = value; }
        }

        public Vector3 up
        {
            // Always world up, and setting it does nothing. In Unity it follows the rotation, and
            // setting it rotates the object.
            get { return new Vector3(0, 1, 0); }
            set { }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
            }
            position = world;
            Engine.RefreshActive(gameObject);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        private float wait;
        private Coroutine waitFor;
        internal bool done;
        internal int lastFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal void Step(bool first)
        {
            if (done)
            {
                return;
            }
            if (!first)
            {
                if (lastFrame == Engine.frameCount)
                {
                    return;
                }
                if (wait > 0)
                {
                    wait -= Time.deltaTime;
                    if (wait > 0)
                    {
                        return;
                    }
                }
                if (waitFor != null && !waitFor.done)
                {
                    return;
                }
            }
            lastFrame = Engine.frameCount;
            wait = 0;
            waitFor = null;
            while (stack.Count > 0)
            {
                bool moved;
                try
                {
                    moved = stack.Peek().MoveNext();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object current = stack.Peek().Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds w)
                {
                    wait = w.seconds;
                }
                else if (current is Coroutine c)
                {
                    waitFor = c;
                }
                return;
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// The player loop: the host loads a scene, then runs frames of a given length.
    /// </summary>
    internal static class Engine
    {
        internal class PendingDestroy
        {
            public Object target;
            public float time;
        }

        internal class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
        }

        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<PendingDestroy> pendingDestroys = new List<PendingDestroy>();
        internal static List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static List<Action> nextFrame = new List<Action>();
        internal static bool loading;
        internal static int frameCount;
        internal static Action<Exception> onException = e => Console.Error.WriteLine("[exception] " + e);

        /// <summary>Empties the world: every object, coroutine, tween and input goes.</summary>
        internal static void Reset()
        {
            objects = new List<GameObject>();
            coroutines = new List<Coroutine>();
            pendingDestroys = new List<PendingDestroy>();
            invokes = new List<PendingInvoke>();
            nextFrame = new List<Action>();
            Notes.lines.Clear();
            DG.Tweening.TweenRunner.tweens.Clear();
            Resources.registry.Clear();
            Input.Clear();
            Time.timeScale = 1;
            Time.deltaTime = 0;
            frameCount = 0;
            Debug.unityLogger.logEnabled = true;
            UnityEngine.Advertisements.Advertisement.Reset();
        }

        /// <summary>While loading, objects are built and wired with no Awake or OnEnable.</summary>
        internal static void BeginLoad()
        {
            loading = true;
        }

        /// <summary>Ends loading: every active object wakes, as when Unity has loaded a scene.</summary>
        internal static void EndLoad()
        {
            loading = false;
            foreach (GameObject go in objects.ToList())
            {
                if (go.activeInHierarchy && !go.activeCached)
                {
                    go.activeCached = true;
                    ActivateComponents(go);
                }
            }
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null)
            {
                e = t.InnerException;
            }
            onException(e);
        }

        internal static void Call(MonoBehaviour mb, string method)
        {
            MethodInfo info = FindMethod(mb.GetType(), method);
            if (info == null)
            {
                return;
            }
            try
            {
                info.Invoke(mb, null);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        private static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string method)
        {
            if (methodCache.TryGetValue((type, method), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (found != null)
                {
                    break;
                }
            }
            methodCache[(type, method)] = found;
            return found;
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.destroyed)
            {
                Enable(mb);
            }
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (!mb.enableCalled)
            {
                mb.enableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (mb.enableCalled)
            {
                mb.enableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        private static void ActivateComponents(GameObject go)
        {
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour mb && !c.destroyed && go.activeInHierarchy)
                {
                    Activate(mb);
                }
            }
        }

        /// <summary>Wakes or disables a hierarchy whose active state in the hierarchy changed.</summary>
        internal static void RefreshActive(GameObject go)
        {
            if (go.isPrefab || go.destroyed)
            {
                return;
            }
            bool now = go.activeInHierarchy;
            if (loading)
            {
                return;
            }
            if (now != go.activeCached)
            {
                go.activeCached = now;
                if (now)
                {
                    ActivateComponents(go);
                }
                else
                {
                    foreach (Component c in go.components.ToList())
                    {
                        if (c is MonoBehaviour mb)
                        {
                            StopCoroutines(mb);
                            Disable(mb);
                        }
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToList())
            {
                RefreshActive(child.gameObject);
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner == (object)mb)
                {
                    c.done = true;
                }
            }
        }

        /// <summary>Runs one frame of the given length in seconds, before Time.timeScale.</summary>
        internal static void RunFrame(float seconds)
        {
            frameCount++;
            Time.deltaTime = seconds * Time.timeScale;
            List<Action> calls = nextFrame;
            nextFrame = new List<Action>();
            foreach (Action call in calls)
            {
                try
                {
                    call();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }

            List<GameObject> live = objects.ToList();
            foreach (GameObject go in live)
            {
                foreach (Component c in go.components.ToList())
                {
                    if (c is MonoBehaviour mb && !mb.started && mb.enableCalled && !mb.destroyed && go.activeInHierarchy)
                    {
                        mb.started = true;
                        Call(mb, "Start");
                    }
                }
            }
            // Update is the only per-frame message sent. Unity also calls FixedUpdate and
            // LateUpdate, which never run here.
            foreach (GameObject go in live)
            {
                foreach (Component c in go.components.ToList())
                {
                    if (c is MonoBehaviour mb && mb.started && mb.enableCalled && !mb.destroyed && go.activeInHierarchy)
                    {
                        Call(mb, "Update");
                    }
                }
            }

            foreach (PendingInvoke invoke in invokes.ToList())
            {
                invoke.time -= Time.deltaTime;
                if (invoke.time <= 0)
                {
                    invokes.Remove(invoke);
                    if (!invoke.owner.destroyed)
                    {
                        Call(invoke.owner, invoke.method);
                    }
                }
            }

            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner.destroyed)
                {
                    c.done = true;
                }
                c.Step(false);
            }
            coroutines.RemoveAll(c => c.done);

            DG.Tweening.TweenRunner.Update(Time.deltaTime);

            foreach (PendingDestroy pending in pendingDestroys.ToList())
            {
                pending.time -= Time.deltaTime;
                if (pending.time <= 0)
                {
                    pendingDestroys.Remove(pending);
                    DestroyNow(pending.target);
                }
            }

            Input.Clear();
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToList())
                {
                    DestroyComponent(c);
                }
                go.destroyed = true;
                if (go.transform.parentTransform != null)
                {
                    go.transform.parentTransform.children.Remove(go.transform);
                }
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.owner.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                Disable(mb);
                if (mb.awoken)
                {
                    Call(mb, "OnDestroy");
                }
            }
            c.destroyed = true;
        }
    }
}
