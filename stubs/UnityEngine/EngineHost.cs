// The host side of the engine stand-in: what the engine's player loop does, and no more. The start
// (or a test) calls Start once, then Frame or Run; each frame runs FixedUpdate steps, Start, Update,
// coroutines, the posted continuations of "await" (a SynchronizationContext pumped once a frame),
// LateUpdate, end-of-frame coroutines and the pending Destroy calls. Application.Quit ends Run: the
// quit messages are sent and every object is destroyed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<(Object target, float time)> pendingDestroys = new List<(Object, float)>();
        private static readonly FrameSynchronizationContext synchronizationContext = new FrameSynchronizationContext();
        private static float fixedTimeAccumulator;

        /// <summary>
        /// The game time one frame lasts.
        /// </summary>
        public static float FrameDeltaTime { get; set; } = 1f / 60f;

        public static bool IsQuitting { get; private set; }

        /// <summary>
        /// Sets the data folder (Application.persistentDataPath, always absolute as the engine's is),
        /// reads the saved PlayerPrefs and makes the frame loop's SynchronizationContext current on this thread.
        /// </summary>
        public static void Start(string persistentDataPath)
        {
            Application.persistentDataPath = System.IO.Path.GetFullPath(persistentDataPath);
            PlayerPrefs.Load();
            SynchronizationContext.SetSynchronizationContext(synchronizationContext);
        }

        /// <summary>
        /// Runs frames until Application.Quit is called or maxFrames have run; returns the frames run.
        /// </summary>
        public static int Run(int maxFrames)
        {
            var frames = 0;
            while (frames < maxFrames && !Application.QuitRequested)
            {
                Frame();
                frames++;
            }
            if (Application.QuitRequested)
                Quit();
            return frames;
        }

        public static void Frame()
        {
            SynchronizationContext.SetSynchronizationContext(synchronizationContext);
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameDeltaTime;
            Time.deltaTime = FrameDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += FrameDeltaTime;
            Time.realtimeSinceStartup += FrameDeltaTime;

            fixedTimeAccumulator += Time.deltaTime;
            while (Time.fixedDeltaTime > 0f && fixedTimeAccumulator >= Time.fixedDeltaTime)
            {
                fixedTimeAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedTimeStep = true;
                SendToActive("FixedUpdate", requireStarted: true);
                Time.inFixedTimeStep = false;
                FixedStep?.Invoke();
                ResumeCoroutines(Coroutine.WaitKind.FixedUpdate);
            }

            foreach (var mono in ActiveBehaviours().ToArray())
            {
                if (!mono.started && mono.isActiveAndEnabled && !mono.isDestroyed)
                {
                    mono.started = true;
                    Messages.Send(mono, "Start");
                }
            }
            SendToActive("Update", requireStarted: true);
            ResumeCoroutines(Coroutine.WaitKind.Frame);
            synchronizationContext.Pump();
            SendToActive("LateUpdate", requireStarted: true);
            SendOnGUI();
            ResumeCoroutines(Coroutine.WaitKind.EndOfFrame);
            RunPendingDestroys();
        }

        /// <summary>
        /// Raised after each FixedUpdate pass; the physics stand-in steps there.
        /// </summary>
        public static event Action FixedStep;

        /// <summary>
        /// Sends a message (e.g. OnApplicationPause) to every active, enabled behaviour.
        /// </summary>
        public static void SendMessageToAll(string message, object argument = null) => SendToActive(message, false, argument);

        /// <summary>
        /// The application's quit: OnApplicationQuit to every behaviour, Application.quitting, then
        /// every object is destroyed.
        /// </summary>
        public static void Quit()
        {
            IsQuitting = true;
            SendToActive("OnApplicationQuit", false);
            Application.RaiseQuitting();
            DestroyAll();
        }

        /// <summary>
        /// Destroys every object (with their OnDisable and OnDestroy) and sets the clocks, the quit
        /// flag and the preferences back, so that a test starts from an empty scene.
        /// </summary>
        public static void Reset(string persistentDataPath)
        {
            // The awaits of the objects' OnDestroy resume on the frame loop, as the engine's do.
            SynchronizationContext.SetSynchronizationContext(synchronizationContext);
            DestroyAll();
            synchronizationContext.Pump();
            pendingDestroys.Clear();
            Time.frameCount = 0;
            Time.time = Time.unscaledTime = Time.realtimeSinceStartup = Time.fixedTime = 0f;
            Time.timeScale = 1f;
            fixedTimeAccumulator = 0f;
            Application.QuitRequested = false;
            Application.OpenedURLs.Clear();
            RenderTexture.Made.Clear();
            ResetSettings();
            IsQuitting = false;
            Start(persistentDataPath);
        }

        private static void DestroyAll()
        {
            foreach (var go in GameObject.All.Where(g => g.transform.parent == null).ToArray())
                Object.DestroyImmediate(go);
        }

        internal static void Register(Component component) => components.Add(component);

        internal static void Unregister(Component component) => components.Remove(component);

        internal static void ScheduleDestroy(Object target, float delay) => pendingDestroys.Add((target, Time.time + delay));

        private static void RunPendingDestroys()
        {
            foreach (var pending in pendingDestroys.Where(p => p.time <= Time.time).ToArray())
            {
                pendingDestroys.Remove(pending);
                Object.DestroyImmediate(pending.target);
            }
        }

        private static IEnumerable<MonoBehaviour> ActiveBehaviours()
        {
            return components.OfType<MonoBehaviour>()
                .Where(m => !m.isDestroyed)
                .OrderBy(m => ExecutionOrder(m.GetType()));
        }

        private static readonly Dictionary<Type, int> executionOrders = new Dictionary<Type, int>();

        private static int ExecutionOrder(Type type)
        {
            if (!executionOrders.TryGetValue(type, out var order))
            {
                var attribute = (DefaultExecutionOrder)Attribute.GetCustomAttribute(type, typeof(DefaultExecutionOrder), true);
                executionOrders[type] = order = attribute?.order ?? 0;
            }
            return order;
        }

        private static void SendToActive(string message, bool requireStarted, object argument = null)
        {
            foreach (var mono in ActiveBehaviours().ToArray())
            {
                if (mono.isDestroyed || !mono.isActiveAndEnabled || (requireStarted && !mono.started))
                    continue;
                if (Messages.Find(mono.GetType(), message, argument == null ? 0 : 1) != null)
                    Messages.Send(mono, message, argument);
            }
        }

        private static void ResumeCoroutines(Coroutine.WaitKind phase)
        {
            foreach (var coroutine in components.OfType<MonoBehaviour>().SelectMany(m => m.coroutines).ToArray())
            {
                if (!coroutine.IsFinished && coroutine.IsDue(phase))
                    coroutine.Step();
            }
        }

        /// <summary>
        /// Continuations posted by "await" run on the frame loop, once a frame.
        /// </summary>
        private sealed class FrameSynchronizationContext : SynchronizationContext
        {
            private readonly Queue<(SendOrPostCallback callback, object state)> queue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue)
                    queue.Enqueue((d, state));
            }

            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override SynchronizationContext CreateCopy() => this;

            public void Pump()
            {
                (SendOrPostCallback callback, object state)[] items;
                lock (queue)
                {
                    items = queue.ToArray();
                    queue.Clear();
                }
                foreach (var (callback, state) in items)
                {
                    try
                    {
                        callback(state);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
            }
        }
    }
}
