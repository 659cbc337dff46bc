// Stand-in for the Unity engine: the host's part. Engine.Step runs frames of the running scene
// (Start, FixedUpdate, the physics step, Update, coroutines, then destroys and scene loads);
// Time, Input, Random and Debug answer the scripts. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // The scenes that SceneManager.LoadScene builds, by build index.
        public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        internal static readonly HashSet<GameObject> doomed = new HashSet<GameObject>();
        static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int frame, load = -1;
        internal static double time;

        internal static List<GameObject> Live => scene.Where(g => g.Live).ToList();

        public static void Step(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                frame++;
                time += Time.deltaTime;
                Input.down = Input.pending;
                Input.pending = false;
                var scripts = Live.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
                foreach (var script in scripts)
                    if (started.Add(script))
                        Send(script, "Start");
                // FixedUpdate runs exactly once per frame, just before the single physics step,
                // whereas Unity runs FixedUpdate and physics on their own fixed timestep, zero or
                // several times per rendered frame.
                scripts.ForEach(script => Send(script, "FixedUpdate"));
                Physics.Step();
                scripts.ForEach(script => Send(script, "Update"));
                foreach (var c in running.ToList())
                {
                    if (!c.owner.gameObject.Live)
                        c.done = true;
                    else if (!c.done && c.frame < frame && c.until <= time && (c.wait == null || c.wait.done))
                        c.Next();
                }
                running.RemoveAll(c => c.done);
                foreach (var g in doomed)
                    g.Remove();
                doomed.Clear();
                if (load >= 0)
                {
                    Clear();
                    Scenes[load]();
                    load = -1;
                }
            }
        }

        // Empties the running scene: its objects, coroutines and contacts.
        public static void Clear()
        {
            scene.ForEach(g => g.gone = true);
            scene.Clear();
            running.Clear();
            started.Clear();
            doomed.Clear();
            Physics.contacts.Clear();
        }

        internal static object Call(MonoBehaviour script, string name, params object[] args)
        {
            var key = (script.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = script.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method?.Invoke(script, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : args, null);
        }

        // Calls a message on the script; one that returns IEnumerator runs as a coroutine.
        internal static void Send(MonoBehaviour script, string message, params object[] args)
        {
            if (script.gameObject.Live && Call(script, message, args) is IEnumerator routine)
                script.StartCoroutine(routine);
        }

        internal static void Send(GameObject g, string message, object arg)
        {
            foreach (var script in g.components.OfType<MonoBehaviour>().ToList())
                Send(script, message, arg);
        }
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal MonoBehaviour owner;
        internal string name;
        internal bool done;
        internal int frame;
        internal double until;
        internal Coroutine wait;

        // Runs to the next yield; what it yields says when it resumes.
        internal void Next()
        {
            frame = Engine.frame;
            if (!routine.MoveNext())
            {
                done = true;
                return;
            }
            until = routine.Current is WaitForSeconds w ? Engine.time + w.seconds : 0;
            wait = routine.Current as Coroutine;
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        /// <summary>
        /// Every frame here advances 0.02 s times timeScale, whatever real time passes, while
        /// Unity's deltaTime follows the actual frame rate.
        /// </summary>
        public static float timeScale = 1;
        // One frame is 0.02 s of game time.
        public static float deltaTime => 0.02f * timeScale;
    }

    public static class Input
    {
        internal static bool pending, down;
        public static Vector3 mousePosition;
        /// <summary>
        /// Any button other than 0 always reads false here, while Unity reports the right and
        /// middle buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;

        // The device: a click at a screen point, held down for the next frame only.
        public static void Click(Vector3 screenPoint)
        {
            mousePosition = screenPoint;
            pending = true;
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        public static void InitState(int seed) => random = new System.Random(seed);
        public static int Range(int min, int max) => random.Next(min, max);
        public static float value => (float)random.NextDouble();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loads at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) => Engine.load = sceneBuildIndex;
    }
}
