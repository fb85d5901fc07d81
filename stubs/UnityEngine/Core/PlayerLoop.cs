// Stand-in for the engine's player loop (the host's part): frames and fixed steps over simulated
// time, the lifecycle messages found by reflection, coroutines, Invoke and the destroy queue.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly List<KeyValuePair<float, Object>> destroyQueue = new List<KeyValuePair<float, Object>>();
        static readonly List<MonoBehaviour> deferred = new List<MonoBehaviour>();
        static int building;
        static float fixedAccumulator;

        /// <summary>Raised by Reset, after every object is gone: stand-ins clear their static state here.</summary>
        public static event Action OnReset;

        internal class InvokeCall { public MonoBehaviour owner; public string method; public float due; }

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            Time.BeginFrame();
            SceneManagement.SceneManager.ProcessPending();
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (!mb.started && mb.awoken && Live(mb))
                {
                    mb.started = true;
                    Call(mb, "Start", null);
                }
            fixedAccumulator += Time.deltaTime;
            // This loop runs as many fixed steps as the accumulator holds, whereas Unity caps the
            // catch-up per frame with Time.maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedStep = true;
                Broadcast("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                Resume(c => c.wait is WaitForFixedUpdate);
                Time.fixedStep = false;
            }
            Broadcast("Update");
            foreach (InvokeCall call in invokes.ToArray())
            {
                if (call.due > Time.time) continue;
                invokes.Remove(call);
                if (call.owner) Call(call.owner, call.method, null);
            }
            Resume(Ready);
            DG.Tweening.DOTween.ManualUpdate(Time.deltaTime, Time.unscaledDeltaTime);
            Broadcast("LateUpdate");
            foreach (var pair in destroyQueue.ToArray())
                if (pair.Key <= Time.time)
                {
                    destroyQueue.Remove(pair);
                    if (pair.Value) DestroyNow(pair.Value);
                }
            Input.EndFrame();
        }

        /// <summary>Runs frames until the given simulated (unscaled) seconds have passed.</summary>
        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds - 0.0001f;
            while (Time.unscaledTime < end) Frame();
        }

        /// <summary>Runs frames until the condition holds or the seconds run out; answers the condition.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end) return false;
                Frame();
            }
            return true;
        }

        /// <summary>Sends OnApplicationPause to every behaviour, as the OS does when the app goes to the background and back.</summary>
        public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused, true); }
        /// <summary>Sends OnApplicationQuit to every behaviour.</summary>
        public static void Quit() { Broadcast("OnApplicationQuit", null, true); }

        /// <summary>Destroys every object, clears the loop and the clock, then raises OnReset.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go && go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            deferred.Clear();
            building = 0;
            fixedAccumulator = 0;
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            if (OnReset != null) OnReset();
        }

        /// <summary>Holds Awake and OnEnable of what the action creates until it returns, as a scene load does.</summary>
        public static void Build(Action build)
        {
            building++;
            try { build(); }
            finally { building--; }
            if (building > 0) return;
            MonoBehaviour[] list = deferred.ToArray();
            deferred.Clear();
            foreach (MonoBehaviour mb in list) Wake(mb);
        }

        // An object whose Destroy is pending gets no more Start or updates, as in Unity.
        static bool Live(MonoBehaviour mb) { return !mb.destroyed && !mb.destroyPending && !mb.gameObject.destroyPending && mb.enabled && mb.gameObject.activeInHierarchy; }

        static void Broadcast(string method) { Broadcast(method, null, false); }
        static void Broadcast(string method, object arg, bool evenIfDisabled)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (evenIfDisabled ? !mb.destroyed && mb.awoken : mb.started && Live(mb))
                    Call(mb, method, arg);
        }

        // ---- lifecycle ----
        internal static void Added(MonoBehaviour mb)
        {
            if (building > 0) { deferred.Add(mb); return; }
            Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake", null);
            }
            if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.onEnableCalled = true;
                Call(mb, "OnEnable", null);
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            Call(mb, "OnDisable", null);
        }

        internal static void Activate(GameObject go)
        {
            if (building > 0) { foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>(true)) deferred.Add(mb); return; }
            if (go.activeInHierarchy) ActivationChanged(go, true);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (active && building > 0) { Activate(go); return; }
            foreach (Component c in go.components.ToArray())
                if (c is Collider2D col && !active) col.generation++;
                else if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (!go.activeInHierarchy) { Sleep(mb); StopCoroutines(co => co.owner == mb); }
                    else Wake(mb);
                }
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf && !child.gameObject.destroyed) ActivationChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (!mb.gameObject.activeInHierarchy || building > 0) return;
            if (mb.enabled) Wake(mb); else Sleep(mb);
        }

        internal static void QueueDestroy(Object obj, float t)
        {
            if (t <= 0) obj.destroyPending = true;
            destroyQueue.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
        }

        /// <summary>
        /// A Transform passed here falls to the last branch and is only flagged destroyed, whereas
        /// Unity refuses to destroy a Transform on its own and logs an error.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyComponent(c);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform)) { c.go.components.Remove(c); DestroyComponent(c); }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                Sleep(mb);
                if (mb.awoken) Call(mb, "OnDestroy", null);
                StopCoroutines(co => co.owner == mb);
                invokes.RemoveAll(i => i.owner == mb);
                behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        // ---- messages ----
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static MethodInfo Method(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (methods.TryGetValue(key, out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == args) { m = mi; break; }
            return methods[key] = m;
        }

        /// <summary>Calls a message on a behaviour if it has it; answers whether it did.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = arg != null ? Method(mb.GetType(), name, 1) ?? Method(mb.GetType(), name, 0) : Method(mb.GetType(), name, 0) ?? Method(mb.GetType(), name, 1);
            if (m == null) return false;
            object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
            object result;
            try { result = m.Invoke(mb, args); }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException.ToString());
                return true;
            }
            if (result is IEnumerator routine) StartCoroutine(mb, routine);
            return true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                c.done = true;
                return c;
            }
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (which(c)) { c.done = true; coroutines.Remove(c); }
        }

        static void Step(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogError(e.ToString()); more = false; }
            if (!more || c.done)
            {
                c.done = true;
                coroutines.Remove(c);
                return;
            }
            object wait = c.routine.Current;
            c.frame = Time.frameCount;
            if (wait is WaitForSeconds s) c.until = Time.time + s.seconds;
            else if (wait is IEnumerator nested && !(wait is CustomYieldInstruction)) wait = StartCoroutine(c.owner, nested);
            c.wait = wait;
        }

        static bool Ready(Coroutine c)
        {
            object w = c.wait;
            if (w is WaitForFixedUpdate) return false;
            if (w is WaitForSeconds) return Time.time >= c.until && c.frame < Time.frameCount;
            if (w is CustomYieldInstruction y) return !y.keepWaiting;
            if (w is AsyncOperation op) return op.isDone;
            if (w is Coroutine nested) return nested.done;
            return c.frame < Time.frameCount;
        }

        static void Resume(Predicate<Coroutine> ready)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && ready(c)) Step(c);
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add(new InvokeCall { owner = owner, method = method, due = Time.time + delay });
        }
    }

    public static class Time
    {
        internal static bool fixedStep;
        static float delta;
        /// <summary>Simulated seconds one frame lasts, unscaled, while no target frame rate is set.</summary>
        public static float frameDuration = 1f / 60f;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        /// <summary>
        /// Inside fixed steps this still returns the frame's time, whereas Unity returns
        /// Time.fixedTime when time is read from FixedUpdate.
        /// </summary>
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }
        public static float deltaTime { get { return fixedStep ? fixedDeltaTime : delta; } }

        internal static void BeginFrame()
        {
            frameCount++;
            unscaledDeltaTime = Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : frameDuration;
            delta = unscaledDeltaTime * timeScale;
            time += delta;
            unscaledTime += unscaledDeltaTime;
        }

        internal static void Reset()
        {
            time = unscaledTime = unscaledDeltaTime = delta = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal float until;
        internal int frame;
        internal bool done;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal float progressField;
        internal bool doneField;
        public bool allowSceneActivation = true;
        public virtual bool isDone { get { return doneField; } }
        public virtual float progress { get { return progressField; } }
    }
}
