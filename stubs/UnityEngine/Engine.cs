// The stand-in's own frame loop, in place of the Unity player: the host registers a builder per scene,
// loads a scene, steps frames and passes input in; tests reset the whole world. Its only API beyond Unity's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly HashSet<GameObject> _kept = new HashSet<GameObject>();
        internal static readonly HashSet<GameObject> _toDestroy = new HashSet<GameObject>();
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> _invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>();
        internal static Touch? _touch;
        internal static bool _building;
        internal static int _frame;
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly List<Button> _clicks = new List<Button>();
        static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly LoopScheduler _scheduler = new LoopScheduler();
        static string _pendingScene;
        static float _fixedTime;

        public static string SceneName { get; private set; } = "";
        public static int Exceptions { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static IReadOnlyList<GameObject> Objects => _objects;
        public static IEnumerable<KeyValuePair<string, object>> Prefs => PlayerPrefs.Values;

        public static string PrefsFile
        {
            get => PlayerPrefs.File;
            set => PlayerPrefs.File = value;
        }

        public static void AddScene(string name, Action build) => _scenes[name] = build;

        public static void LoadScene(string name) => RunOnLoop(() => Load(name));

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void Touch(float x)
        {
            var phase = _touch.HasValue && _touch.Value.phase != TouchPhase.Ended ? TouchPhase.Moved : TouchPhase.Began;
            _touch = new Touch { position = new Vector2(x, Screen.height / 4f), phase = phase };
        }

        public static void Release() =>
            _touch = new Touch { position = _touch?.position ?? new Vector2(Screen.width / 2f, Screen.height / 4f), phase = TouchPhase.Ended };

        public static void Key(KeyCode key) => _pressed.Add(key);

        public static bool Click(Button button)
        {
            if (!Clickable(button))
                return false;
            _clicks.Add(button);
            return true;
        }

        public static bool Clickable(Button button) => button != null && button.gameObject.activeInHierarchy && button.enabled && button.interactable;

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !QuitRequested; i++)
                RunOnLoop(Frame);
        }

        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray())
                if (go.transform.parent == null)
                    Object.DestroyImmediate(go);
            _kept.Clear();
            _toDestroy.Clear();
            _coroutines.Clear();
            _invokes.Clear();
            _clicks.Clear();
            _keys.Clear();
            _pressed.Clear();
            _touch = null;
            Physics2D._contacts.Clear();
            PlayerPrefs.DeleteAll();
            Time.time = _fixedTime = 0;
            _frame = Exceptions = 0;
            _pendingScene = null;
            SceneName = "";
            QuitRequested = false;
        }

        internal static void RequestScene(string name) => _pendingScene = name;

        internal static void Report(Exception e)
        {
            Exceptions++;
            Debug.Log((e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).ToString());
        }

        static void RunOnLoop(Action action)
        {
            Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.None, _scheduler);
            _scheduler.Drain();
        }

        static void Load(string name)
        {
            foreach (GameObject go in _objects.ToArray())
                if (go.transform.parent == null && !_kept.Contains(go) && !go._destroyed)
                    Object.DestroyImmediate(go);
            _toDestroy.Clear();
            Physics2D._contacts.RemoveWhere(c => c.Item1 == null || c.Item2 == null);
            SceneName = name;
            _building = true;
            try
            {
                _scenes[name]();
            }
            finally
            {
                _building = false;
            }
            foreach (GameObject go in _objects.ToArray())
                if (go.transform.parent == null)
                    Wake(go);
        }

        static void Frame()
        {
            _frame++;
            // Time advances by exactly Time.deltaTime each frame, so every frame is the same
            // length; in Unity it follows real elapsed time.
            Time.time += Time.deltaTime;
            _keys.Clear();
            _keys.UnionWith(_pressed);
            _pressed.Clear();
            StartAll();
            for (_fixedTime += Time.deltaTime; _fixedTime >= Time.fixedDeltaTime - 1e-5f; _fixedTime -= Time.fixedDeltaTime)
            {
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
            }
            Broadcast("Update");
            foreach (Button button in _clicks.ToArray())
                if (Clickable(button))
                    Guard(button.onClick.Invoke);
            _clicks.Clear();
            foreach (Coroutine coroutine in _coroutines.ToArray())
                if (coroutine._frame < _frame && Time.time >= coroutine._time && (coroutine._www == null || coroutine._www.isDone))
                    Advance(coroutine);
            foreach (var invoke in _invokes.Where(i => i.time <= Time.time).ToArray())
            {
                _invokes.Remove(invoke);
                if (invoke.owner != null)
                    Guard(() => Method(invoke.owner.GetType(), invoke.method).Invoke(invoke.owner, null));
            }
            Broadcast("LateUpdate");
            foreach (GameObject go in _toDestroy.ToArray())
                if (go != null)
                    Object.DestroyImmediate(go);
            _toDestroy.Clear();
            if (_touch.HasValue)
                _touch = _touch.Value.phase == TouchPhase.Ended ? (Touch?)null : new Touch { position = _touch.Value.position, phase = TouchPhase.Stationary };
            if (_pendingScene != null)
            {
                string scene = _pendingScene;
                _pendingScene = null;
                Load(scene);
            }
        }

        internal static void Wake(GameObject root)
        {
            foreach (MonoBehaviour behaviour in root.GetComponentsInChildren<MonoBehaviour>())
                if (!behaviour._awoken && behaviour != null)
                {
                    behaviour._awoken = true;
                    Send(behaviour, "Awake");
                }
        }

        static void StartAll()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (MonoBehaviour behaviour in Behaviours())
                    if (!behaviour._started && behaviour._awoken && Live(behaviour))
                    {
                        behaviour._started = any = true;
                        // A Start declared as IEnumerator is only called here, so its iterator
                        // body never runs; Unity starts it as a coroutine.
                        Send(behaviour, "Start");
                    }
            }
        }

        static IEnumerable<MonoBehaviour> Behaviours() => _objects.ToArray().SelectMany(go => go._components.OfType<MonoBehaviour>().ToArray());

        static bool Live(Behaviour behaviour) => behaviour != null && behaviour.enabled && behaviour.gameObject.activeInHierarchy;

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour behaviour in Behaviours())
                if (behaviour._started && Live(behaviour))
                    Send(behaviour, message);
        }

        internal static void SendToObject(GameObject go, string message, object argument)
        {
            foreach (MonoBehaviour behaviour in go._components.OfType<MonoBehaviour>().ToArray())
                if (Live(behaviour))
                    Send(behaviour, message, argument);
        }

        static void Send(MonoBehaviour behaviour, string message, object argument = null)
        {
            MethodInfo method = Method(behaviour.GetType(), message);
            if (method != null)
                Guard(() => method.Invoke(behaviour, method.GetParameters().Length == 0 ? null : new[] { argument }));
        }

        internal static MethodInfo Method(Type type, string name)
        {
            if (!_methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                _methods[(type, name)] = method;
            }
            return method;
        }

        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        internal static void Advance(Coroutine coroutine)
        {
            if (!coroutine._owner.gameObject.activeInHierarchy)
            {
                _coroutines.Remove(coroutine);
                return;
            }
            bool more = false;
            Guard(() => more = coroutine._routine.MoveNext());
            if (!more)
            {
                _coroutines.Remove(coroutine);
                return;
            }
            object current = coroutine._routine.Current;
            coroutine._frame = _frame;
            // Only WaitForSeconds and WWW make a coroutine wait. Any other yielded value,
            // including a Coroutine, resumes it next frame, whereas Unity waits for a yielded
            // Coroutine to finish.
            coroutine._time = current is WaitForSeconds wait ? Time.time + wait._seconds : 0;
            coroutine._www = current as WWW;
        }

        internal class LoopScheduler : TaskScheduler
        {
            readonly Queue<Task> _queue = new Queue<Task>();

            protected override void QueueTask(Task task) => _queue.Enqueue(task);
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) => false;
            protected override IEnumerable<Task> GetScheduledTasks() => _queue.ToArray();

            public void Drain()
            {
                while (_queue.Count > 0)
                {
                    Task task = _queue.Dequeue();
                    TryExecuteTask(task);
                    if (task.IsFaulted)
                        Report(task.Exception.InnerException);
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        internal System.Collections.IEnumerator _routine;
        internal int _frame;
        internal float _time;
        internal WWW _www;
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds) => _seconds = seconds;
    }
}
