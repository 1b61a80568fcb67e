// A plain stand-in for Unity's player loop and scene manager, so that the game's scripts run here. It
// is not Unity's code. A host registers a builder for each scene name, loads the first scene and calls
// Step once a frame with that frame's keys and typed characters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 1f / 60f;

        internal static readonly List<Transform> roots = new List<Transform>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static string pendingScene;
        private static bool building;
        private static int frame;

        /// <summary>The root objects, in draw order: what comes later is drawn on top.</summary>
        public static IReadOnlyList<Transform> Roots => roots;
        public static string SceneName { get; private set; }
        /// <summary>Set once the game calls Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        /// <summary>Destroys every object, kept ones too, and starts over with the saved preferences.</summary>
        public static void Reset()
        {
            roots.ToList().ForEach(root => Object.Destroy(root.gameObject));
            coroutines.Clear();
            operations.Clear();
            pendingScene = SceneName = null;
            QuitRequested = false;
            Time.timeScale = 1f;
            PlayerPrefs.Reload();
        }

        /// <summary>
        /// One frame: Awake and Start for components new to it, Update, then the coroutines; a scene load
        /// asked for takes place at its end.
        /// </summary>
        public static void Step(IEnumerable<KeyCode> keys = null, string typed = "")
        {
            frame++;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.keys = new HashSet<KeyCode>(keys ?? Enumerable.Empty<KeyCode>());
            Input.inputString = typed;

            AwakeActive();
            List<MonoBehaviour> behaviours = Active().ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.destroyed && b.gameObject.activeInHierarchy))
            {
                Send(behaviour, "Update");
            }
            foreach (Coroutine co in coroutines.ToList())
            {
                if (!co.waiting && frame >= co.resumeFrame && Time.time >= co.resumeTime)
                {
                    Resume(co);
                }
            }
            foreach (AsyncOperation op in operations.ToList())
            {
                if (op.progress < 0.9f)
                {
                    op.progress = Math.Min(0.9f, op.progress + 0.3f);
                }
                else if (op.allowSceneActivation)
                {
                    operations.Remove(op);
                    Load(op.sceneName);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                Load(name);
            }
            Input.keys.Clear();
            Input.inputString = "";
        }

        internal static bool Knows(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings");
            }
            return scenes.ContainsKey(name);
        }

        internal static void LoadAtEndOfFrame(string name) => pendingScene = name;

        internal static AsyncOperation LoadAsync(string name)
        {
            var op = new AsyncOperation { sceneName = name };
            operations.Add(op);
            return op;
        }

        private static void Load(string name)
        {
            roots.Where(root => !root.gameObject.kept).ToList().ForEach(root => Object.Destroy(root.gameObject));
            SceneName = name;
            building = true;
            try
            {
                scenes[name]();
            }
            finally
            {
                building = false;
            }
            AwakeActive();
        }

        /// <summary>Awake, once, for each component of an active object; held back while a scene builds.</summary>
        internal static void AwakeActive()
        {
            if (building)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in Active().Where(b => !b.awoken).ToList())
            {
                if (!behaviour.destroyed && behaviour.gameObject.activeInHierarchy)
                {
                    behaviour.awoken = true;
                    Send(behaviour, "Awake");
                }
            }
        }

        private static IEnumerable<MonoBehaviour> Active() => roots.ToList().SelectMany(root => Active(root.gameObject));

        private static IEnumerable<MonoBehaviour> Active(GameObject go) => go.activeSelf
            ? go.components.OfType<MonoBehaviour>().Concat(go.transform.children.ToList().SelectMany(child => Active(child.gameObject)))
            : Enumerable.Empty<MonoBehaviour>();

        private static void Send(MonoBehaviour behaviour, string message)
        {
            Type type = behaviour.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, message)] = method;
            }
            try
            {
                method?.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        /// <summary>Runs the routine to its first yield at once; it ends with its object.</summary>
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Resume(co);
            return co;
        }

        // null waits a frame, WaitForSeconds scaled time, and a yielded Coroutine until it has finished.
        private static void Resume(Coroutine co)
        {
            while (!co.owner.destroyed)
            {
                co.waiting = false;
                bool more;
                try
                {
                    more = co.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    more = false;
                }
                if (!more)
                {
                    break;
                }
                object yielded = co.routine.Current;
                if (yielded is Coroutine inner)
                {
                    if (inner.done)
                    {
                        continue;
                    }
                    inner.waiter = co;
                    co.waiting = true;
                    return;
                }
                co.resumeFrame = frame + 1;
                co.resumeTime = yielded is WaitForSeconds wait ? Time.time + wait.seconds : 0;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
            if (co.waiter != null)
            {
                Resume(co.waiter);
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame, destroys all but the kept objects and builds the scene.</summary>
        public static void LoadScene(string sceneName)
        {
            if (Host.Knows(sceneName))
            {
                Host.LoadAtEndOfFrame(sceneName);
            }
        }

        /// <summary>Progress climbs to 0.9 over frames and waits there until allowSceneActivation.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => Host.Knows(sceneName) ? Host.LoadAsync(sceneName) : null;
    }
}
