// Stand-in for the engine's player loop, for the host that plays the engine's part: frames of
// 1/60 s kept in pace with the wall clock, the life-cycle messages of the scripts, coroutines,
// delayed destruction and scene loading. The host builds each scene through SceneBuilder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        internal const float FixedStep = 0.02f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<KeyValuePair<float, Action>> pendingCalls = new List<KeyValuePair<float, Action>>();
        static readonly List<Func<bool>> steps = new List<Func<bool>>();
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();
        static string pendingScene;
        static Stopwatch clock = Stopwatch.StartNew();
        static double nextFrameAt;

        // Where the host's lines go: "log: …", "error: …", "scene: …".
        public static TextWriter Output = Console.Out;

        // Builds the named scene's objects; false when the host has no builder for it.
        public static Func<string, bool> SceneBuilder = name => false;

        public static string SceneName { get; private set; } = string.Empty;
        public static bool QuitRequested { get; internal set; }
        public static IEnumerable<GameObject> Objects { get { return objects.Where(o => !o.destroyed).ToList(); } }

        internal static float time;
        internal static float fixedTime;
        internal static float timeScale = 1f;
        internal static float levelLoadTime;
        internal static bool inFixedUpdate;
        internal static int frameCount;
        internal static float RealTime { get { return (float)clock.Elapsed.TotalSeconds; } }

        // Starts a new run: no objects, time at zero, saved preferences read again.
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList())
                DestroyNow(go);
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            lock (pendingCalls)
                pendingCalls.Clear();
            steps.Clear();
            pendingScene = null;
            SceneName = string.Empty;
            QuitRequested = false;
            time = fixedTime = 0f;
            timeScale = 1f;
            frameCount = 0;
            clock = Stopwatch.StartNew();
            nextFrameAt = 0;
            Input.Clear();
            PlayerPrefs.Load();
        }

        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.Where(o => !o.destroyed && o.transform.parent == null && !o.keepOnLoad).ToList())
                DestroyNow(go);
            SceneName = name;
            levelLoadTime = time;
            Output.WriteLine("scene: " + name);
            SceneBuilder(name);
        }

        internal static void RequestScene(string name)
        {
            pendingScene = name;
        }

        public static void RunFor(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++)
                Frame();
        }

        public static void Frame()
        {
            nextFrameAt = Math.Max(nextFrameAt, clock.Elapsed.TotalSeconds) + FrameTime;
            frameCount++;
            // Game time grows by exactly 1/60 s per frame, times timeScale, however long the frame
            // took on the wall clock, whereas Unity's Time.deltaTime is the measured length of the
            // last frame.
            time += FrameTime * timeScale;
            // Fixed steps run before this frame's Start calls, and Broadcast skips scripts not yet
            // started, so a script added this frame gets its first FixedUpdate a frame later than
            // in Unity, which runs Start before the first FixedUpdate.
            while (fixedTime + FixedStep <= time)
            {
                fixedTime += FixedStep;
                inFixedUpdate = true;
                Broadcast("FixedUpdate");
                inFixedUpdate = false;
            }
            foreach (MonoBehaviour mb in Live().OfType<MonoBehaviour>().Where(m => m.awoken && !m.started))
            {
                mb.started = true;
                Send(mb, "Start");
            }
            Broadcast("Update");
            List<KeyValuePair<float, Action>> dueCalls;
            lock (pendingCalls)
            {
                dueCalls = pendingCalls.Where(c => c.Key <= time).ToList();
                pendingCalls.RemoveAll(dueCalls.Contains);
            }
            foreach (var due in dueCalls)
                Dispatch(due.Value);
            foreach (Func<bool> step in steps.ToList())
            {
                bool more = false;
                Dispatch(() => more = step());
                if (!more)
                    steps.Remove(step);
            }
            StepCoroutines(false);
            Broadcast("LateUpdate");
            StepCoroutines(true);
            DestroyDue();
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                LoadScene(name);
            }
            Input.NextFrame();
            double wait = nextFrameAt - clock.Elapsed.TotalSeconds;
            if (wait > 0)
                Thread.Sleep(TimeSpan.FromSeconds(wait));
        }

        public static void Pause(bool paused)
        {
            foreach (Component c in Live())
                Send(c, "OnApplicationPause", paused);
        }

        static List<Component> Live()
        {
            return components.Where(c => !c.destroyed && c is Behaviour b && b.isActiveAndEnabled).ToList();
        }

        static void Broadcast(string message)
        {
            foreach (Component c in Live())
                if (!(c is MonoBehaviour mb) || mb.started)
                    Send(c, message);
        }

        // Calls a script's message by name, as the engine does; an exception stops that call only.
        internal static void Send(Component target, string message, params object[] args)
        {
            if (target.destroyed)
                return;
            string key = target.GetType().FullName + "." + message;
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (Type t = target.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= args.Length);
                messages[key] = method;
            }
            if (method == null)
                return;
            try
            {
                object result = method.Invoke(target, args.Take(method.GetParameters().Length).ToArray());
                // Any message whose method returns an IEnumerator is run as a coroutine here,
                // whereas Unity does this only for some messages such as Start, and not for Awake
                // or Update.
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                    StartCoroutine(mb, routine);
            }
            catch (TargetInvocationException e)
            {
                Error(e.InnerException);
            }
        }

        // The host's side: the object becomes a prefab, out of the scene until Instantiate copies it.
        public static GameObject Prefab(GameObject go)
        {
            go.asset = true;
            return go;
        }

        // A message sent to an object by name, as a native plug-in sends it to each of its scripts.
        public static void SendMessage(GameObject target, string message, params object[] args)
        {
            foreach (Component c in target.components.ToList())
                Send(c, message, args);
        }

        // A library's call back into the game, made in the frame loop once the delay has passed;
        // other threads may ask for it too.
        public static void Later(float delay, Action action)
        {
            lock (pendingCalls)
                pendingCalls.Add(new KeyValuePair<float, Action>(time + delay, action));
        }

        // A library's work that goes on each frame, after the scripts' Update, while it returns true.
        public static void EveryFrame(Func<bool> step)
        {
            steps.Add(step);
        }

        // Runs a UI event's listeners; an exception stops that event only.
        public static void Dispatch(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Error(e);
            }
        }

        internal static void Error(Exception e)
        {
            string where = (e.StackTrace ?? string.Empty).Split('\n').FirstOrDefault()?.Trim();
            Output.WriteLine("error: " + e.GetType().Name + ": " + e.Message + (string.IsNullOrEmpty(where) ? string.Empty : " (" + where + ")"));
        }

        internal static void Activate(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !mb.awoken)
            {
                mb.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled)
                Send(c, "OnEnable");
        }

        internal static void ActivateTree(GameObject go)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToList())
                Activate(c);
            foreach (Transform child in go.transform.children.ToList())
                ActivateTree(child.gameObject);
        }

        internal static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components)
            {
                if (c is Behaviour b && b.enabled)
                    Send(c, "OnDisable");
                if (c is MonoBehaviour mb)
                    StopCoroutines(mb);
            }
            foreach (Transform child in go.transform.children)
                if (child.gameObject.activeSelf)
                    DeactivateTree(child.gameObject);
        }

        internal static void Destroy(Object obj, float delay)
        {
            if ((object)obj != null)
                pendingDestroy.Add(new KeyValuePair<Object, float>(obj, time + delay));
        }

        static void DestroyDue()
        {
            foreach (var due in pendingDestroy.Where(d => d.Value <= time).ToList())
            {
                pendingDestroy.Remove(due);
                DestroyNow(due.Key);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed)
                return;
            GameObject go = obj as GameObject;
            if (go == null)
            {
                Component c = (Component)obj;
                // A component destroyed on its own gets OnDestroy here even if it was never
                // active, whereas Unity sends OnDestroy only to scripts that were once active.
                Send(c, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                components.Remove(c);
                if (c is MonoBehaviour mb)
                    StopCoroutines(mb);
                return;
            }
            foreach (Transform child in go.transform.children.ToList())
                DestroyNow(child.gameObject);
            // Scripts of a destroyed object get OnDestroy but no OnDisable here, whereas Unity
            // calls OnDisable on each enabled script of an active object before its OnDestroy.
            foreach (Component c in go.components.ToList())
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.awoken)
                        Send(c, "OnDestroy");
                    StopCoroutines(mb);
                }
                c.destroyed = true;
                components.Remove(c);
            }
            go.transform.SetParent(null);
            go.destroyed = true;
            objects.Remove(go);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine(owner, routine);
            Step(co);
            if (!co.done)
                coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.Where(c => c.owner == (object)owner))
                co.done = true;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToList())
            {
                if (co.done || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(co);
                    continue;
                }
                if (co.Ready(endOfFrame))
                    Step(co);
                if (co.done)
                    coroutines.Remove(co);
            }
        }

        // Runs a coroutine until its next wait; a nested routine runs in its place until it ends.
        static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Error(e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                        co.done = true;
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.Wait(top.Current);
                return;
            }
        }
    }
}
