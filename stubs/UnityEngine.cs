// Plain stand-in for the Unity engine (UnityEngine), which can't run here: the GameObject tree,
// components, the frame loop with Start/Update and coroutines, Find, Instantiate, Resources,
// touches, camera rays and raycasts against sphere colliders. Called members only; Engine is the
// host's side (scene list, frame loop, touches).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<Transform> roots = new List<Transform>();
        internal static List<(string name, Action build)> scenes = new List<(string, Action)>();
        internal static int activeScene = -1, pendingScene = -1;
        internal static float time;
        internal static int frame;
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Queue<(SendOrPostCallback, object)> posted = new Queue<(SendOrPostCallback, object)>();
        static readonly FrameContext context = new FrameContext();
        static string lastError;

        class FrameContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) { lock (posted) posted.Enqueue((d, state)); }
        }

        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        /// <summary>Feeds a touch that begins on the next frame and ends after it.</summary>
        public static void Tap(Vector2 position) => Input.touches.Add(new Touch { position = position, phase = TouchPhase.Began });

        public static void Tick(float deltaTime)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            if (pendingScene >= 0)
            {
                roots = new List<Transform>();
                coroutines.Clear();
                activeScene = pendingScene;
                pendingScene = -1;
                scenes[activeScene].build();
            }
            var behaviours = Active().SelectMany(o => o.components).OfType<MonoBehaviour>().Where(b => b.enabled).ToList();
            foreach (var b in behaviours.Where(b => !b.started))
            {
                b.started = true;
                // This stub calls only Start and Update. Unity also sends Awake, OnEnable,
                // LateUpdate and the other messages.
                Run(() => Call(b, "Start"));
            }
            foreach (var b in behaviours.Where(b => b.gameObject.activeInHierarchy)) Run(() => Call(b, "Update"));
            // As in Unity, awaited calls continue after Update.
            List<(SendOrPostCallback d, object state)> work;
            lock (posted) { work = posted.ToList(); posted.Clear(); }
            foreach (var item in work) Run(() => item.d(item.state));
            foreach (var c in coroutines.ToList())
            {
                if (!c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
                else if (c.frame < frame && time >= c.resumeAt) Run(c.Step);
            }
            Input.touches.Clear();
            time += deltaTime;
            frame++;
        }

        static void Call(MonoBehaviour b, string method) =>
            b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, null);

        // As in Unity, a script's exception is logged and the frame goes on; a repeat of the last
        // one is collapsed, as the console does.
        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException) e = e.InnerException;
                string text = e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim();
                if (text != lastError) Debug.Log(text);
                lastError = text;
            }
        }

        internal static IEnumerable<GameObject> Active(IEnumerable<Transform> level = null) =>
            (level ?? roots).Where(t => t.gameObject.activeSelf).ToList().SelectMany(t => Active(t.children).Prepend(t.gameObject));
    }

    public class Object
    {
        public string name;

        public static T FindObjectOfType<T>() => Engine.Active().SelectMany(o => o.components).OfType<T>().FirstOrDefault();

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject clone = Copy(original, parent);
            clone.name = original.name + "(Clone)";
            return clone;
        }

        static GameObject Copy(GameObject original, Transform parent)
        {
            var copy = new GameObject(original.name);
            copy.activeSelf = original.activeSelf;
            copy.tag = original.tag;
            copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                // Components are copied field by field, so reference fields still point at the
                // original's objects. Unity instead remaps references that lie within the cloned
                // hierarchy.
                Component component = c.Clone();
                component.gameObject = copy;
                copy.components.Add(component);
            }
            foreach (Transform child in original.transform) Copy(child.gameObject, copy.transform);
            return copy;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public Transform transform;
        public string tag = "Untagged";
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            transform.SetParent(null);
        }

        public GameObject gameObject => this;
        public bool activeInHierarchy => activeSelf && (transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy);
        public void SetActive(bool value) { activeSelf = value; }
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public static GameObject Find(string path)
        {
            string[] parts = path.Split('/', 2);
            // Here the first name in the path must belong to a root object. Unity searches every
            // active object for a name with no slash.
            Transform found = Engine.roots.FirstOrDefault(r => r.name == parts[0]);
            if (found != null && parts.Length > 1) found = found.Find(parts[1]);
            return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Engine.Active().FirstOrDefault(o => o.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public new string name => gameObject.name;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        internal Component Clone() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>
        /// Returns nothing here, unlike Unity, which returns a Coroutine handle.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            coroutine.Step();
        }

        public static void print(object message) => Debug.Log(message);
    }

    class Coroutine
    {
        public MonoBehaviour owner;
        public IEnumerator routine;
        public float resumeAt;
        public int frame;

        public void Step()
        {
            frame = Engine.frame;
            bool more = false;
            try { more = routine.MoveNext(); }
            finally { if (!more) Engine.coroutines.Remove(this); }
            // Any yielded value other than WaitForSeconds, including a nested IEnumerator, waits
            // one frame here. Unity runs a nested IEnumerator to its end first.
            resumeAt = Engine.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0);
        }
    }

    public class WaitForSeconds
    {
        public readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        /// <summary>
        /// Keeps the local position and rotation, so the world pose changes. Unity's
        /// SetParent(parent) keeps the world position and rotation instead.
        /// </summary>
        public void SetParent(Transform parent)
        {
            (parentTransform?.children ?? Engine.roots).Remove(this);
            parentTransform = parent;
            (parent?.children ?? Engine.roots).Add(this);
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.rotation * localPosition + parentTransform.position;
            set => localPosition = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 forward => rotation * new Vector3(0, 0, 1);

        public void LookAt(Vector3 target) { rotation = Quaternion.LookRotation(target - position); }

        /// <summary>Finds a descendant by a path of child names, active or not.</summary>
        public Transform Find(string path)
        {
            Transform found = this;
            foreach (string name in path.Split('/')) found = found?.children.FirstOrDefault(c => c.name == name);
            return found;
        }

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class Sprite : Object { }

    public static class Resources
    {
        /// <summary>Loads a PNG from the Resources folder beside the program; null when the file is missing.</summary>
        public static T Load<T>(string path) where T : Object, new() =>
            File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png")) ? new T { name = Path.GetFileName(path) } : null;
    }

    public class Animator : Behaviour
    {
        /// <summary>The state last played.</summary>
        public string state;
        public void Play(string stateName) { state = stateName; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// This also writes public properties and skips [SerializeField] private fields. Unity's
        /// JsonUtility writes only serializable fields.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static List<Touch> touches = new List<Touch>();
        public static int touchCount => touches.Count;
        public static Touch GetTouch(int index) => touches[index];
    }

    public struct Ray
    {
        public Vector3 origin, direction;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform => collider.transform;
    }

    public class Collider : Component { }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    /// <summary>A portrait phone screen of 1080 x 1920 pixels with a 60 degree vertical view.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public int pixelWidth = 1080, pixelHeight = 1920;

        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = (float)Math.Tan(fieldOfView * Math.PI / 360);
            var local = new Vector3((2 * position.x / pixelWidth - 1) * tan * pixelWidth / pixelHeight, (2 * position.y / pixelHeight - 1) * tan, 1);
            // The ray starts at the camera's position here. Unity's ray starts on the near clip
            // plane.
            return new Ray { origin = transform.position, direction = Vector3.Normalize(transform.rotation * local) };
        }
    }

    public static class Physics
    {
        /// <summary>The nearest active sphere collider in front of the ray.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit { distance = float.MaxValue };
            foreach (var sphere in Engine.Active().SelectMany(o => o.components).OfType<SphereCollider>())
            {
                Vector3 toCenter = sphere.transform.position - ray.origin;
                float along = Vector3.Dot(toCenter, ray.direction);
                float miss = Vector3.Dot(toCenter, toCenter) - along * along;
                // A ray whose origin lies inside a sphere can still hit it here, at a negative
                // distance. Unity doesn't detect colliders that contain the ray's origin.
                float distance = along - (float)Math.Sqrt(sphere.radius * sphere.radius - miss);
                if (along >= 0 && miss <= sphere.radius * sphere.radius && distance < hit.distance)
                    hit = new RaycastHit { collider = sphere, distance = distance };
            }
            return hit.collider != null;
        }
    }
}
