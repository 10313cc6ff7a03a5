// Stand-in for the game engine's running part: the frame loop (Start, Update, LateUpdate,
// Invoke, coroutines, end-of-frame Destroy), scene loading (UnityEngine.SceneManagement) and
// a plain box physics (UnityEngine.Physics, colliders, rigidbodies, collision messages).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

namespace UnityEngine
{
    /// <summary>What the host drives: scene builders and one frame at a time.</summary>
    public static class Engine
    {
        /// <summary>The real length of one frame.</summary>
        public static float step = 1f / 60;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<GameObject> destroyQueue = new List<GameObject>();
        internal static readonly List<Timer> timers = new List<Timer>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static int? pendingScene;
        internal static string activeScene = "";
        static bool building;
        static float scaledTime, realTime;

        internal class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public float due, repeat;
        }

        public static void Register(int index, string name, Action build) => scenes[index] = (name, build);

        /// <summary>
        /// An unregistered name throws from First here, whereas Unity's LoadScene logs an error and
        /// loads nothing.
        /// </summary>
        internal static int IndexOf(string name) => scenes.First(s => s.Value.name == name).Key;

        /// <summary>Ends the current scene and builds this one; Awake runs once the builder is done.</summary>
        public static void Load(int index)
        {
            foreach (GameObject g in objects) g.destroyed = true;
            objects.Clear();
            destroyQueue.Clear();
            timers.Clear();
            coroutines.Clear();
            Physics.touching.Clear();
            pendingScene = null;
            activeScene = scenes[index].name;
            building = true;
            scenes[index].build();
            building = false;
            foreach (GameObject g in objects.ToList())
                if (g.transform.parent == null) Wake(g);
        }

        /// <summary>Runs Awake on the behaviours of an active object and its children that have not had it.</summary>
        internal static void Wake(GameObject g)
        {
            if (building || !g.activeInHierarchy) return;
            foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList())
            {
                if (m.awoken) continue;
                m.awoken = true;
                Call(m, "Awake");
            }
            foreach (Transform child in g.transform.children.ToList()) Wake(child.gameObject);
        }

        /// <summary>A copy of an object with its children and components, at the root.</summary>
        internal static GameObject Copy(GameObject original, Transform parent = null)
        {
            var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer, activeSelf = original.activeSelf };
            if (parent != null) copy.transform.SetParent(parent);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localRotation = original.transform.localRotation;
            foreach (Component component in original.components.Skip(1))
            {
                Component clone = component.Clone();
                if (clone is MonoBehaviour m) m.awoken = m.started = false;
                copy.Attach(clone);
            }
            foreach (Transform child in original.transform.children) Copy(child.gameObject, copy.transform);
            return copy;
        }

        static bool Live(Behaviour b) => b.enabled && b.gameObject.activeInHierarchy;

        static List<MonoBehaviour> Behaviours() =>
            objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        /// <summary>Calls a method of a behaviour by name, private ones too, if it has one.</summary>
        internal static void Call(MonoBehaviour m, string name, object argument = null)
        {
            if (!methods.TryGetValue((m.GetType(), name), out MethodInfo method))
                methods[(m.GetType(), name)] = method = m.GetType()
                    .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(x => x.Name == name);
            if (method == null) return;
            try
            {
                method.Invoke(m, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>Sends a message to the enabled behaviours of an object active in the hierarchy.</summary>
        internal static void Send(GameObject g, string name, object argument)
        {
            if (!g.activeInHierarchy) return;
            foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList())
                if (m.enabled) Call(m, name, argument);
        }

        internal static void AddTimer(MonoBehaviour owner, string method, float time, float repeat) =>
            timers.Add(new Timer { owner = owner, method = method, due = scaledTime + time, repeat = repeat });

        /// <summary>Runs a coroutine to its next yield and notes what it waits for.</summary>
        internal static void Advance(Coroutine c)
        {
            if (!c.routine.MoveNext())
            {
                coroutines.Remove(c);
                return;
            }
            c.frame = Time.frameCount;
            c.waiting = c.routine.Current;
            if (c.waiting is WaitForSeconds scaled) c.until = scaledTime + scaled.seconds;
            if (c.waiting is WaitForSecondsRealtime real) c.until = realTime + real.seconds;
        }

        /// <summary>Runs one frame of Engine.step real seconds.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.deltaTime = step * Time.timeScale;
            scaledTime += Time.deltaTime;
            realTime += step;

            foreach (MonoBehaviour m in Behaviours())
            {
                if (!m.awoken || m.started || !Live(m)) continue;
                m.started = true;
                Call(m, "Start");
            }
            // Physics steps once per frame before Update, and FixedUpdate is never called, unlike
            // Unity, which runs physics and FixedUpdate at their own fixed rate.
            Physics.Step();
            foreach (MonoBehaviour m in Behaviours())
                if (m.started && Live(m)) Call(m, "Update");

            foreach (Timer t in timers.ToList())
            {
                while (timers.Contains(t) && t.due <= scaledTime)
                {
                    if (t.repeat < 0) timers.Remove(t);
                    else t.due += t.repeat;
                    Call(t.owner, t.method);
                }
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                if (!coroutines.Contains(c) || c.frame == Time.frameCount) continue;
                bool ready = c.waiting is WaitForSeconds ? scaledTime >= c.until
                    : c.waiting is WaitForSecondsRealtime ? realTime >= c.until : true;
                if (ready) Advance(c);
            }

            foreach (MonoBehaviour m in Behaviours())
                if (m.started && Live(m)) Call(m, "LateUpdate");
            foreach (Animator animator in objects.SelectMany(g => g.components.OfType<Animator>()).ToList())
                if (Live(animator)) Send(animator.gameObject, "OnAnimatorIK", 0);

            foreach (GameObject g in destroyQueue.ToList()) Remove(g);
            destroyQueue.Clear();
            timers.RemoveAll(t => t.owner.gameObject.destroyed);
            coroutines.RemoveAll(c => c.owner.gameObject.destroyed);
            if (pendingScene is int next) Load(next);
        }

        static void Remove(GameObject g)
        {
            if (g.destroyed) return;
            g.transform.SetParent(null);
            foreach (Transform t in g.transform.children.ToList()) Remove(t.gameObject);
            g.destroyed = true;
            objects.Remove(g);
        }
    }

    public class Collider : Behaviour
    {
        /// <summary>The box around the object's world position.</summary>
        public Vector3 size = new Vector3(1, 1, 1);
        public bool isTrigger;

        internal Vector3 min => transform.position - size * 0.5f;
        internal Vector3 max => transform.position + size * 0.5f;

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (t.GetComponent<Rigidbody>() is Rigidbody body) return body;
                return null;
            }
        }
    }

    public class CapsuleCollider : Collider { }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
        FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
        internal float fallSpeed;
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public ContactPoint[] contacts;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Transform transform => collider.transform;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        const float gravity = 9.81f;
        static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        internal static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            ignored.Add((layer1, layer2));
            ignored.Add((layer2, layer1));
        }

        static List<Collider> Colliders() => Engine.objects.Where(g => g.activeInHierarchy)
            .SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();

        static bool Overlap(Collider a, Collider b)
        {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
        }

        /// <summary>Lets bodies fall, then sends the messages of the overlaps that start, last and end.</summary>
        internal static void Step()
        {
            // Bodies only fall under gravity: there is no velocity and no collision response, so
            // solid colliders overlap freely and only receive messages, unlike Unity, which pushes
            // them apart. FreezePositionX and FreezePositionZ have no effect here.
            foreach (Rigidbody body in Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Rigidbody>()))
            {
                if (!body.useGravity || (body.constraints & RigidbodyConstraints.FreezePositionY) != 0)
                {
                    body.fallSpeed = 0;
                    continue;
                }
                body.fallSpeed += gravity * Time.deltaTime;
                body.transform.position = body.transform.position - Vector3.up * (body.fallSpeed * Time.deltaTime);
            }

            List<Collider> colliders = Colliders();
            var bodies = colliders.ToDictionary(c => c, c => c.attachedRigidbody);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Collider a = colliders[i];
                if (bodies[a] == null) continue;
                for (int j = 0; j < colliders.Count; j++)
                {
                    Collider b = colliders[j];
                    if (bodies[b] == bodies[a] || (bodies[b] != null && j < i)) continue;
                    if (ignored.Contains((a.gameObject.layer, b.gameObject.layer)) || !Overlap(a, b)) continue;
                    now.Add((a, b));
                }
            }
            foreach ((Collider a, Collider b) in now)
                Message(a, b, bodies, touching.Contains((a, b)) ? "Stay" : "Enter");
            foreach ((Collider a, Collider b) in touching)
                if (!now.Contains((a, b)) && bodies.ContainsKey(a) && bodies.ContainsKey(b))
                    Message(a, b, bodies, "Exit");
            touching.Clear();
            touching.UnionWith(now);
        }

        static void Message(Collider a, Collider b, Dictionary<Collider, Rigidbody> bodies, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            // OnTriggerStay is never sent here, unlike Unity, which sends it every physics step
            // while a trigger overlaps.
            if (trigger && phase == "Stay") return;
            Vector3 point = (Max(a.min, b.min) + Min(a.max, b.max)) * 0.5f;
            foreach ((Collider self, Collider other) in new[] { (a, b), (b, a) })
            {
                object argument = trigger ? other
                    : new Collision { gameObject = other.gameObject, contacts = new[] { new ContactPoint { point = point } } };
                string name = (trigger ? "OnTrigger" : "OnCollision") + phase;
                Engine.Send(self.gameObject, name, argument);
                if (bodies[self] != null && bodies[self].gameObject != self.gameObject)
                    Engine.Send(bodies[self].gameObject, name, argument);
            }
        }

        static Vector3 Max(Vector3 a, Vector3 b) => new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z));
        static Vector3 Min(Vector3 a, Vector3 b) => new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z));

        /// <summary>The nearest box the ray enters within the distance, leaving out layer 2 and boxes that hold the start.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (Collider c in Colliders())
            {
                if (c.gameObject.layer == 2) continue;
                Vector3 min = c.min, max = c.max;
                float[] o = { origin.x, origin.y, origin.z }, d = { direction.x, direction.y, direction.z };
                float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
                bool inside = true;
                float enter = 0, exit = float.MaxValue;
                for (int k = 0; k < 3; k++)
                {
                    inside &= o[k] > lo[k] && o[k] < hi[k];
                    if (d[k] == 0)
                    {
                        if (o[k] < lo[k] || o[k] > hi[k]) exit = -1;
                        continue;
                    }
                    float t1 = (lo[k] - o[k]) / d[k], t2 = (hi[k] - o[k]) / d[k];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (inside || enter > exit || enter > best) continue;
                best = enter;
                hitInfo = new RaycastHit { collider = c, point = origin + direction * enter, distance = enter };
            }
            return hitInfo.collider != null;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    /// <summary>Loads take effect at the end of the current frame.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.pendingScene = Engine.IndexOf(sceneName);
        /// <summary>
        /// Returns nothing here, whereas Unity's LoadSceneAsync returns an AsyncOperation that can
        /// be followed.
        /// </summary>
        public static void LoadSceneAsync(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
