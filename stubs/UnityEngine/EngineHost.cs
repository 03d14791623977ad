// Stand-in for the Unity engine: the host's part (frame loop, lifecycle messages, coroutines, scenes, input, clicks through the canvas's raycaster).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        const string FirstScene = "GameScene";
        public static Dictionary<string, Action> SceneContent = new Dictionary<string, Action>();
        public static bool QuitRequested;
        public static string LastOpenedUrl;
        public static readonly List<string> GuiDrawn = new List<string>();
        public static string GuiPressed;

        internal sealed class SceneData
        {
            public string name;
        }

        internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
        internal static readonly SceneData AssetScene = new SceneData { name = "" };
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData activeScene;
        static SceneData creationScene;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroys = new List<KeyValuePair<Object, float>>();
        static readonly List<KeyValuePair<string, LoadSceneMode>> pendingLoads = new List<KeyValuePair<string, LoadSceneMode>>();
        static readonly List<Action> posted = new List<Action>();
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        internal static HashSet<KeyCode> frameKeys = new HashSet<KeyCode>(), prevFrameKeys = new HashSet<KeyCode>();
        internal static int suppress;
        static bool booted;
        static float fixedAccumulator;
        static int fixedSteps;

        public static void Boot()
        {
            if (booted) return;
            booted = true;
            // This stub runs every such method before the first scene's content is built, whatever
            // load type the attribute names. In Unity the default, AfterSceneLoad, runs only after
            // the scene's objects have had Awake and OnEnable.
            foreach (var t in typeof(EngineHost).Assembly.GetTypes())
                foreach (var m in t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)) && m.GetParameters().Length == 0 && !m.ContainsGenericParameters)
                        Invoke(m, null, null);
            BuildContent(ActiveScene());
        }

        public static void Step(float dt)
        {
            Time.frameCount++;
            Time.unscaledDeltaTimeValue = dt;
            Time.unscaledTimeValue += dt;
            Time.timeValue += dt * Time.timeScale;
            prevFrameKeys = frameKeys;
            frameKeys = new HashSet<KeyCode>(keysHeld);

            while (pendingLoads.Count > 0)
            {
                var load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                LoadNow(load.Key, load.Value);
            }
            Action[] actions;
            lock (posted) { actions = posted.ToArray(); posted.Clear(); }
            foreach (var a in actions)
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }

            foreach (var mb in behaviours.ToArray())
                if (!mb.started && mb.awoken && Runs(mb))
                {
                    mb.started = true;
                    SendMessage(mb, "Start");
                }

            fixedAccumulator += dt * Time.timeScale;
            // Nothing here caps how many fixed steps one frame catches up. Unity limits that
            // catch-up with Time.maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                fixedSteps++;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                Time.inFixedStep = false;
                foreach (var c in coroutines.ToArray())
                    if (!c.done && c.kind == Coroutine.Wait.Fixed && c.readyFixed <= fixedSteps && OwnerRuns(c)) Advance(c);
            }

            Broadcast("Update");
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || !OwnerRuns(c) || Time.frameCount < c.readyFrame) continue;
                bool ready;
                try
                {
                    ready = c.kind == Coroutine.Wait.Frame
                        || c.kind == Coroutine.Wait.Seconds && Time.time >= c.until
                        || c.kind == Coroutine.Wait.Custom && !((CustomYieldInstruction)c.waitOn).keepWaiting
                        || c.kind == Coroutine.Wait.Routine && ((Coroutine)c.waitOn).done;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    continue;
                }
                if (ready) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
            Broadcast("LateUpdate");
            GuiDrawn.Clear();
            // This stub sends OnGUI once per frame. Unity calls it once for each GUI event, such
            // as layout and repaint, so usually several times per frame.
            Broadcast("OnGUI");
            GuiPressed = null;

            for (int round = 0; round < 10; round++)
            {
                var due = pendingDestroys.Where(p => p.Value <= Time.time).ToList();
                if (due.Count == 0) break;
                pendingDestroys.RemoveAll(p => p.Value <= Time.time);
                foreach (var p in due) DestroyNow(p.Key);
            }
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        public static void Run(float seconds, float dt)
        {
            for (float t = 0f; t < seconds - dt * 0.001f; t += dt) Step(dt);
        }

        public static void PressKey(KeyCode key, float dt)
        {
            SetKey(key, true);
            Step(dt);
            SetKey(key, false);
            Step(dt);
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down) keysHeld.Add(key);
            else keysHeld.Remove(key);
        }

        public static bool Click(string gameObjectName)
        {
            var go = LiveObjects().FirstOrDefault(g => g.name == gameObjectName && g.activeInHierarchy);
            return go != null && Click(go);
        }

        public static bool Click(GameObject target)
        {
            if (target == null || !target.activeInHierarchy) return false;
            var data = new PointerEventData(null) { position = target.transform.position };
            // As Unity's EventSystem does, the raycaster of the target's canvas is asked first.
            var raycaster = target.GetComponentInParent<UI.GraphicRaycaster>();
            if (raycaster != null)
            {
                var hits = new List<RaycastResult>();
                raycaster.Raycast(data, hits);
                if (!hits.Any(h => h.gameObject == target || h.gameObject.transform == target.transform.parent)) return false;
            }
            ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            ExecuteHierarchy<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            ExecuteHierarchy<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            return true;
        }

        static void ExecuteHierarchy<T>(GameObject target, Action<T> call)
        {
            for (var t = target.transform; t != null; t = t.parentField)
            {
                var handlers = t.go.components.Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).ToList();
                if (handlers.Count == 0) continue;
                foreach (var h in handlers)
                {
                    try { call((T)(object)h); } catch (Exception e) { Debug.LogException(e); }
                }
                return;
            }
        }

        public static void SetFocus(bool hasFocus)
        {
            foreach (var mb in behaviours.ToArray())
                if (Runs(mb)) SendMessage(mb, "OnApplicationFocus", hasFocus);
        }

        public static void Post(Action action)
        {
            lock (posted) posted.Add(action);
        }

        public static void SendTrigger(string message, GameObject target, Collider2D other) => SendToAll(target, message, other);
        public static void SendCollision(string message, GameObject target, Collision2D collision) => SendToAll(target, message, collision);

        static void SendToAll(GameObject target, string message, object arg)
        {
            if (target == null || !target.activeInHierarchy) return;
            foreach (var mb in target.components.OfType<MonoBehaviour>().ToArray())
                if (!mb.destroyed) SendMessage(mb, message, arg);
        }

        // ---- object registry and scenes ----

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            go.ownScene = creationScene ?? ActiveScene();
        }

        internal static void Register(MonoBehaviour mb) => behaviours.Add(mb);

        internal static IEnumerable<GameObject> LiveObjects() =>
            objects.Where(g => !g.destroyed && g.transform.root.go.ownScene != AssetScene).ToList();

        internal static List<GameObject> Roots(SceneData scene) =>
            objects.Where(g => !g.destroyed && g.transform.parentField == null && g.ownScene == scene).ToList();

        internal static SceneData ActiveScene()
        {
            if (activeScene == null)
            {
                activeScene = new SceneData { name = FirstScene };
                scenes.Add(activeScene);
            }
            return activeScene;
        }

        internal static void MoveToScene(GameObject root, SceneData scene) => root.ownScene = scene;

        internal static void QueueLoad(string name, LoadSceneMode mode) => pendingLoads.Add(new KeyValuePair<string, LoadSceneMode>(name, mode));

        static void LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in objects.ToArray())
                    if (!go.destroyed && go.transform.parentField == null && go.ownScene != DontDestroyScene && go.ownScene != AssetScene)
                        DestroyNow(go);
                scenes.Clear();
            }
            var scene = new SceneData { name = name };
            scenes.Add(scene);
            if (mode == LoadSceneMode.Single || activeScene == null) activeScene = scene;
            BuildContent(scene);
        }

        static void BuildContent(SceneData scene)
        {
            if (!SceneContent.TryGetValue(scene.name, out var build) || build == null) return;
            var previous = creationScene;
            creationScene = scene;
            suppress++;
            try { build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                suppress--;
                creationScene = previous;
            }
            if (suppress == 0)
                foreach (var root in Roots(scene))
                    if (root.activeInHierarchy) ActivationChanged(root, true);
        }

        // ---- lifecycle ----

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabledField && mb.go.activeInHierarchy;
        static bool OwnerRuns(Coroutine c) => !c.owner.destroyed && c.owner.go.activeInHierarchy;

        static void Broadcast(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.started && Runs(mb)) SendMessage(mb, message);
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (suppress > 0) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                SendMessage(mb, "Awake");
            }
            if (mb.enabledField && !mb.destroyed && mb.go.activeInHierarchy) Enable(mb);
        }

        internal static void Enable(MonoBehaviour mb)
        {
            if (mb.onEnableCalled) return;
            mb.onEnableCalled = true;
            SendMessage(mb, "OnEnable");
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            SendMessage(mb, "OnDisable");
        }

        static List<GameObject> Subtree(GameObject go, bool onlyActiveSelf)
        {
            var list = new List<GameObject> { go };
            for (int i = 0; i < list.Count; i++)
                foreach (var child in list[i].transform.children)
                    if (!onlyActiveSelf || child.go.activeSelfField) list.Add(child.go);
            return list;
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (suppress > 0) return;
            foreach (var g in Subtree(go, true))
            {
                if (g.destroyed || g.activeInHierarchy != nowActive) continue;
                foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.destroyed) continue;
                    if (nowActive) Activate(mb);
                    else
                    {
                        Disable(mb);
                        StopCoroutines(mb);
                    }
                }
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay) =>
            pendingDestroys.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                var all = Subtree(go, false);
                foreach (var g in all)
                    if (g.activeInHierarchy)
                        foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray()) Disable(mb);
                foreach (var g in all)
                {
                    foreach (var c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb)
                        {
                            StopCoroutines(mb);
                            if (mb.awoken && !mb.destroyed) SendMessage(mb, "OnDestroy");
                        }
                        c.destroyed = true;
                    }
                    g.destroyed = true;
                }
                var parent = go.transform.parentField;
                if (parent != null) parent.children.Remove(go.transform);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component comp)
            {
                if (comp is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(mb);
                    if (mb.awoken) SendMessage(mb, "OnDestroy");
                }
                comp.go?.components.Remove(comp);
                comp.destroyed = true;
            }
            else obj.destroyed = true;
        }

        // ---- messages ----

        static readonly Dictionary<string, MethodInfo> messageCache = new Dictionary<string, MethodInfo>();

        static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            var key = type.AssemblyQualifiedName + "|" + name + "|" + argCount;
            lock (messageCache)
            {
                if (messageCache.TryGetValue(key, out var cached)) return cached;
                MethodInfo found = null;
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
                {
                    var candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && !m.ContainsGenericParameters).ToList();
                    if (candidates.Count == 0) continue;
                    found = candidates.FirstOrDefault(m => m.GetParameters().Length == argCount)
                        ?? candidates.FirstOrDefault(m => m.GetParameters().Length == 0);
                    break;
                }
                messageCache[key] = found;
                return found;
            }
        }

        internal static bool SendMessage(object target, string name, params object[] args)
        {
            var m = FindMessage(target.GetType(), name, args.Length);
            if (m == null) return false;
            var result = Invoke(m, target, m.GetParameters().Length == 0 ? null : args);
            if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            return true;
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        // As in Unity, a behaviour stops only the coroutines it started.
        internal static void StopCoroutine(MonoBehaviour owner, Coroutine c)
        {
            if (c != null && c.owner == (object)owner) c.done = true;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines)
                if (c.owner == (object)owner) c.done = true;
        }

        static void Advance(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                object yielded;
                try
                {
                    if (!top.MoveNext())
                    {
                        c.stack.Pop();
                        if (c.stack.Count == 0) c.done = true;
                        continue;
                    }
                    yielded = top.Current;
                    if (c.done) return;
                    if (yielded is CustomYieldInstruction custom)
                    {
                        if (!custom.keepWaiting) continue;
                        Wait(c, Coroutine.Wait.Custom, custom);
                        return;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                switch (yielded)
                {
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    case Coroutine other:
                        if (other.done) continue;
                        Wait(c, Coroutine.Wait.Routine, other);
                        return;
                    case WaitForSeconds seconds:
                        Wait(c, Coroutine.Wait.Seconds, null);
                        c.until = Time.time + seconds.seconds;
                        return;
                    case WaitForFixedUpdate _:
                        Wait(c, Coroutine.Wait.Fixed, null);
                        c.readyFixed = fixedSteps + 1;
                        return;
                    default:
                        Wait(c, Coroutine.Wait.Frame, null);
                        return;
                }
            }
        }

        static void Wait(Coroutine c, Coroutine.Wait kind, object on)
        {
            c.kind = kind;
            c.waitOn = on;
            c.readyFrame = Time.frameCount + 1;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, Fixed, Custom, Routine }
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait kind;
        internal object waitOn;
        internal int readyFrame, readyFixed;
        internal float until;
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float until = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0f) until = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < until;
                if (!wait) until = -1f;
                return wait;
            }
        }
    }
}
