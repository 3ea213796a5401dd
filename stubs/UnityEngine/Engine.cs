// Stand-in for the Unity engine (see README.md): the player loop, scenes, time, input and logging.
// Engine holds what only the host uses: scene builders, prefab assets and running frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static int building;
        internal static string activeScene = "", pendingScene;
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private const BindingFlags AnyMember = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /**** Host ****/
        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>
        /// Takes the object and its children out of the scene: an asset that Instantiate copies.
        /// </summary>
        public static GameObject Prefab(GameObject root)
        {
            objects.Remove(root);
            components.RemoveAll(c => c.gameObject == root);
            foreach (var child in root.transform.children)
            {
                Prefab(child.gameObject);
            }
            return root;
        }

        public static IReadOnlyList<GameObject> Objects { get { return objects; } }

        /// <summary>
        /// Starts anew, as a new run of the player does, and loads its first scene.
        /// </summary>
        public static void Boot(string firstScene)
        {
            objects.ToList().ForEach(Kill);
            destroyQueue.Clear();
            invokes.Clear();
            Time.timeScale = 1f;
            Time.time = 0f;
            Input.pressed.Clear();
            Load(firstScene);
        }

        /// <summary>
        /// One frame: Start for new scripts, Update, due Invokes, destroys, then a pending load.
        /// </summary>
        public static void Frame(float seconds)
        {
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtime += seconds;
            // Frame sends only Start, Update and due Invokes; Unity would also call FixedUpdate,
            // LateUpdate and OnEnable, which this loop never sends.
            var running = components.OfType<MonoBehaviour>().ToList();
            foreach (var script in running.Where(s => Runs(s) && !s.started))
            {
                script.started = true;
                Send(script, "Start", null);
            }
            foreach (var script in running.Where(s => Runs(s) && s.started))
            {
                Send(script, "Update", null);
            }
            foreach (var call in invokes.Where(i => i.time <= Time.time).ToList())
            {
                invokes.Remove(call);
                if (call.target != null)
                {
                    Send(call.target, call.method, null);
                }
            }
            foreach (var obj in destroyQueue.ToList())
            {
                Kill(obj);
            }
            destroyQueue.Clear();
            if (pendingScene != null)
            {
                Load(pendingScene);
            }
            Input.pressed.Clear();
        }

        /**** Engine ****/
        internal static void RequestLoad(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingScene = name;
        }

        private static void Load(string name)
        {
            pendingScene = null;
            objects.Where(g => g.transform.parent == null && !g.kept).ToList().ForEach(Kill);
            activeScene = name;
            int first = objects.Count;
            building++;
            scenes[name]();
            building--;
            objects.Skip(first).ToList().ForEach(Awaken);
        }

        private static bool Runs(Component c)
        {
            return !c.destroyed && c.awake && c.gameObject.activeInHierarchy;
        }

        // Awake waits while a scene or a copy is being built, and skips inactive objects and assets.
        internal static void Awaken(GameObject obj)
        {
            if (building > 0 || !objects.Contains(obj) || !obj.activeInHierarchy)
            {
                return;
            }
            foreach (var component in obj.components.Where(c => !c.awake).ToList())
            {
                component.awake = true;
                component.Awake();
            }
            obj.transform.children.ForEach(c => Awaken(c.gameObject));
        }

        private static void Kill(Object obj)
        {
            if (obj.destroyed)
            {
                return;
            }
            if (obj is GameObject g)
            {
                g.transform.children.ToList().ForEach(c => Kill(c.gameObject));
                g.transform.SetParent(null);
                g.components.ForEach(c => c.destroyed = true);
                components.RemoveAll(c => c.gameObject == g);
                objects.Remove(g);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
                components.Remove(c);
            }
            obj.destroyed = true;
        }

        /// <summary>
        /// Calls a method of the script's own code by name; an exception is printed and the frame goes on.
        /// </summary>
        internal static bool Send(MonoBehaviour script, string methodName, object value)
        {
            var method = script.GetType().GetMethods(AnyMember).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length <= 1 && m.DeclaringType.Assembly != typeof(Engine).Assembly);
            if (method == null)
            {
                return false;
            }
            try
            {
                method.Invoke(script, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
            return true;
        }

        internal static void Report(Exception e)
        {
            Debug.LogError(e.GetType().Name + ": " + e.Message + " (at " + e.TargetSite?.DeclaringType?.Name + "." + e.TargetSite?.Name + ")");
        }

        // Public and [SerializeField] fields, as Unity's serializer picks them.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != typeof(Component) && type != typeof(Transform); type = type.BaseType)
            {
                foreach (var field in type.GetFields(AnyMember | BindingFlags.DeclaredOnly))
                {
                    // Unlike Unity's serializer, this also takes readonly and [NonSerialized]
                    // public fields and fields of types Unity can't serialize, such as Dictionary.
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                    {
                        yield return field;
                    }
                }
            }
        }

        /// <summary>
        /// Copies an object with its children and components into the scene. Serialized fields are
        /// copied, references into the copied tree point at the copies, and Awake runs on them.
        /// </summary>
        internal static GameObject Clone(GameObject original, Vector3 position)
        {
            var copies = new Dictionary<Object, Object>();
            building++;
            var copy = CopyTree(original, null, copies);
            foreach (var pair in copies.Where(p => p.Key is Component && !(p.Key is Transform)))
            {
                foreach (var field in SerializedFields(pair.Key.GetType()))
                {
                    field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), copies));
                }
            }
            building--;
            copy.name = original.name + "(Clone)";
            copy.transform.position = position;
            Awaken(copy);
            return copy;
        }

        private static GameObject CopyTree(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            copy.SetActive(original.activeSelf);
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copies[original] = copy;
            copies[original.transform] = copy.transform;
            foreach (var component in original.components.Where(c => !(c is Transform)))
            {
                var added = (Component)typeof(GameObject).GetMethod("AddComponent").MakeGenericMethod(component.GetType()).Invoke(copy, null);
                copies[component] = added;
            }
            original.transform.children.ForEach(c => CopyTree(c.gameObject, copy.transform, copies));
            return copy;
        }

        private static object CopyValue(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object obj)
            {
                return copies.TryGetValue(obj, out var copy) ? copy : obj;
            }
            if (value is IList list)
            {
                var result = value is Array array ? Array.CreateInstance(array.GetType().GetElementType(), array.Length) : (IList)Activator.CreateInstance(value.GetType());
                for (int i = 0; i < list.Count; i++)
                {
                    if (result is Array) { result[i] = CopyValue(list[i], copies); } else { result.Add(CopyValue(list[i], copies)); }
                }
                return result;
            }
            // Any other reference, such as an instance of a [Serializable] class, is shared with
            // the original here, while Unity's Instantiate gives the copy its own instance.
            return value;
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        internal static float realtime;

        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    /// <summary>
    /// Only Escape is defined, unlike Unity's KeyCode, which names every key.
    /// </summary>
    public enum KeyCode
    {
        Escape,
    }

    public static class Input
    {
        internal static readonly HashSet<string> pressed = new HashSet<string>();

        // Set by the host, with the button it presses.
        public static Vector3 mousePosition;

        /// <summary>
        /// Host: presses a button or key (by its KeyCode name) for the next frame.
        /// </summary>
        public static void Press(string buttonOrKey)
        {
            pressed.Add(buttonOrKey);
        }

        /// <summary>
        /// An unknown button name gives false here, while Unity throws ArgumentException for a
        /// button that is not set up in its Input Manager.
        /// </summary>
        public static bool GetButtonDown(string buttonName)
        {
            return pressed.Contains(buttonName);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key.ToString());
        }
    }

    public static class Application
    {
        public static event Action quitting;

        /// <summary>
        /// Raises quitting and does nothing more, so the host keeps running, unlike a Unity player,
        /// which shuts down.
        /// </summary>
        public static void Quit()
        {
            quitting?.Invoke();
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        // There is no renderer, so nothing is drawn.
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }

        public static void DrawLine(Vector3 start, Vector3 end, Color color)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    // A load takes effect at the end of the frame, after its destroys.
    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.activeScene };
        }

        public static void LoadScene(string sceneName)
        {
            Engine.RequestLoad(sceneName);
        }

        /// <summary>
        /// Returns nothing and loads at the end of the frame just as LoadScene does, unlike Unity,
        /// which returns an AsyncOperation.
        /// </summary>
        public static void LoadSceneAsync(string sceneName)
        {
            Engine.RequestLoad(sceneName);
        }
    }
}
