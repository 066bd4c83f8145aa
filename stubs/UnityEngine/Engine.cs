// A plain stand-in for the Unity engine's frame loop, physics triggers, scenes, resources and input.
// Engine is the stand-in's own name: the host calls Boot once, then Step or Run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.AI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<(Object obj, float time)> destroys = new List<(Object, float)>();
        internal static List<(MonoBehaviour behaviour, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();
        static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static bool booted;
        static int frame;

        // Awakes what is in the scene, then calls the assembly's [RuntimeInitializeOnLoadMethod] methods.
        public static void Boot(Assembly assembly)
        {
            booted = true;
            foreach (var go in objects.ToList())
                Awake(go);
            foreach (var type in assembly.GetTypes())
                foreach (var method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                    if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute)))
                        method.Invoke(null, null);
        }

        public static void Reset()
        {
            objects.Clear();
            coroutines.Clear();
            destroys.Clear();
            invokes.Clear();
            contacts.Clear();
            Resources.assets.Clear();
            Input.Next();
            Input.Next();
            booted = false;
            frame = 0;
            Time.time = 0;
        }

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 0.001f; t += Time.deltaTime)
                Step();
        }

        // One frame: FixedUpdate, triggers, WaitForFixedUpdate, Update, agents and animators,
        // then other coroutines and Invokes, then pending destroys.
        public static void Step()
        {
            frame++;
            // Each frame advances Time.time by the fixed 0.02 s and runs exactly one FixedUpdate
            // pass, while Unity runs zero or more fixed steps per frame, depending on the real
            // time that has passed.
            Time.time = frame * Time.deltaTime;
            Input.Next();
            Pass("FixedUpdate");
            Physics();
            Resume(true);
            Pass("Update");
            foreach (var agent in Live<NavMeshAgent>())
                agent.Move(Time.deltaTime);
            foreach (var animator in Live<Animator>())
                animator.Update(Time.deltaTime);
            Resume(false);
            foreach (var invoke in invokes.Where(i => i.time <= Time.time + 0.001f).ToList())
            {
                invokes.Remove(invoke);
                Call(invoke.behaviour, invoke.method);
            }
            foreach (var destroy in destroys.Where(d => d.time <= Time.time + 0.001f).ToList())
            {
                destroys.Remove(destroy);
                Kill(destroy.obj);
            }
        }

        static List<T> Live<T>() where T : Behaviour
        {
            return objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().Where(b => b.enabled).ToList();
        }

        static void Pass(string method)
        {
            foreach (var behaviour in Live<MonoBehaviour>())
            {
                if (!behaviour || !behaviour.enabled || !behaviour.gameObject.activeInHierarchy)
                    continue;
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
                Call(behaviour, method);
            }
        }

        // A pair of colliders overlaps when their horizontal distance is at most the sum of their radii.
        static void Physics()
        {
            // Only OnTriggerEnter is sent, once when a pair starts to overlap. No OnTriggerStay or
            // OnTriggerExit follows, and no Rigidbody or isTrigger flag is needed, unlike Unity's
            // trigger rules.
            var colliders = Live<Collider>();
            var overlaps = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Vector3 delta = colliders[i].transform.position - colliders[j].transform.position;
                    delta.y = 0;
                    if (colliders[i].gameObject != colliders[j].gameObject && delta.magnitude <= colliders[i].radius + colliders[j].radius)
                        overlaps.Add((colliders[i], colliders[j]));
                }
            foreach (var (a, b) in overlaps.Where(pair => !contacts.Contains(pair)))
            {
                Send(a.gameObject, "OnTriggerEnter", b);
                Send(b.gameObject, "OnTriggerEnter", a);
            }
            contacts = overlaps;
        }

        static void Resume(bool fixedStep)
        {
            foreach (var coroutine in coroutines.ToList())
            {
                if (!coroutine.owner)
                    coroutines.Remove(coroutine);
                else if (coroutines.Contains(coroutine) && coroutine.frame < frame && Time.time >= coroutine.until - 0.001f
                    && coroutine.routine.Current is WaitForFixedUpdate == fixedStep)
                    Resume(coroutine);
            }
        }

        // Runs a coroutine to its next yield.
        internal static void Resume(Coroutine coroutine)
        {
            coroutines.Remove(coroutine);
            if (!coroutine.routine.MoveNext())
                return;
            coroutine.frame = frame;
            coroutine.until = coroutine.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            coroutines.Add(coroutine);
        }

        internal static void Awake(GameObject go)
        {
            if (!booted || !go.activeInHierarchy)
                return;
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            foreach (Transform child in go.transform)
                Awake(child.gameObject);
        }

        // Calls the method of that name on each MonoBehaviour of the object, whatever its visibility.
        internal static void Send(GameObject go, string method, object value)
        {
            foreach (var behaviour in go.components.OfType<MonoBehaviour>().ToList())
                Call(behaviour, method, value);
        }

        static void Call(MonoBehaviour behaviour, string name, object value = null)
        {
            var key = (behaviour.GetType(), name);
            if (!methods.TryGetValue(key, out var method))
            {
                for (var type = key.Item1; type != null && method == null; type = type.BaseType)
                    method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == name);
                methods[key] = method;
            }
            if (method != null && behaviour)
                method.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, method.GetParameters().Length == 0 ? null : new[] { value }, null);
        }

        // Copies the whole hierarchy, points fields inside it at the copies, then awakes the copy.
        internal static GameObject Clone(GameObject original, Transform parent, Vector3? position, Quaternion rotation)
        {
            var copies = new Dictionary<Object, Object>();
            var root = Copy(original, parent, copies);
            foreach (var pair in copies.Where(p => p.Key is Component && !(p.Key is Transform)))
                foreach (var field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(f => f.DeclaringType != typeof(Object)))
                {
                    var value = field.GetValue(pair.Key);
                    field.SetValue(pair.Value, value is Object obj && copies.TryGetValue(obj, out var copy) ? copy : value);
                }
            if (position != null)
            {
                root.transform.position = position.Value;
                root.transform.rotation = rotation;
            }
            Awake(root);
            return root;
        }

        static GameObject Copy(GameObject original, Transform parent, Dictionary<Object, Object> copies)
        {
            var go = new GameObject(original.name) { tag = original.tag, active = original.active };
            copies[original] = go;
            copies[original.transform] = go.transform;
            go.transform.parent = parent;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localScale = original.transform.localScale;
            go.transform.rotation = original.transform.rotation;
            foreach (var component in original.components.Where(c => !(c is Transform)))
                copies[component] = go.Add((Component)Activator.CreateInstance(component.GetType()));
            foreach (Transform child in original.transform)
                Copy(child.gameObject, go.transform, copies);
            return go;
        }

        // Takes an object and its hierarchy out of the scene, as Resources.Add does for good.
        internal static void Remove(GameObject go)
        {
            objects.Remove(go);
            foreach (Transform child in go.transform)
                Remove(child.gameObject);
        }

        static void Kill(Object obj)
        {
            var go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (!go)
                return;
            go.destroyed = true;
            go.components.ForEach(c => c.destroyed = true);
            go.transform.parent = null;
            objects.Remove(go);
            foreach (Transform child in go.transform)
                Kill(child.gameObject);
        }
    }

    public static class Time
    {
        public static float time;
        /// <summary>
        /// deltaTime never changes here, while Unity sets it each frame from the time the frame
        /// took.
        /// </summary>
        public static float deltaTime = 0.02f;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Input
    {
        static HashSet<KeyCode> released = new HashSet<KeyCode>();
        static HashSet<KeyCode> up = new HashSet<KeyCode>();

        // The stand-in's way in for a key: it is up during the next frame.
        public static void Release(KeyCode key)
        {
            released.Add(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return up.Contains(key);
        }

        internal static void Next()
        {
            up = released;
            released = new HashSet<KeyCode>();
        }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Resources
    {
        internal static Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // The stand-in's way in for assets: a registered GameObject leaves the scene for good.
        public static void Add(string path, Object asset)
        {
            assets[path] = asset;
            if (asset is GameObject go)
                Engine.Remove(go);
        }

        public static Object Load(string path)
        {
            if (assets.TryGetValue(path, out var asset))
                return asset;
            // When no asset was added under the path, a text file under Resources beside the
            // program is read, so "x" is looked up as Resources/x.txt.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset(File.ReadAllText(file)) : null;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    // No cursor here.
    public static class Cursor
    {
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode mode)
        {
        }
    }

    public enum CursorMode
    {
        Auto
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        static string activeScene;

        public static Scene GetActiveScene()
        {
            return new Scene { name = activeScene };
        }

        // Destroys every root object not kept by DontDestroyOnLoad.
        public static void LoadScene(string name)
        {
            // Only the name changes and root objects are destroyed, and no objects of the named
            // scene are created, whereas Unity loads the scene's contents in the next frame.
            activeScene = name;
            foreach (var go in Engine.objects.Where(go => go.transform.parent == null && !go.kept).ToList())
                Object.Destroy(go);
        }
    }
}
