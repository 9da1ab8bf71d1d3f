// Stand-in for the Unity engine (UnityEngine and its UI, EventSystems and SceneManagement parts), written from
// the game's own calls: only the members that src/ uses, plus World, which runs one player's scene, input, clock
// and frames as Unity's player would. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>
    /// One running player: its scene objects, input, clock and frame loop. Static calls act on Current.
    /// </summary>
    public class World
    {
        public static World Current;
        /// <summary>Scene builders by name, as the build settings list the scene files.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        internal readonly List<GameObject> Objects = new List<GameObject>();
        internal int Frame;
        /// <summary>Network events, delivered at the start of each frame.</summary>
        internal event Action Events;
        internal int Button = -1;
        internal GameObject Clicked;
        internal int NextId;
        internal readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal readonly List<GameObject> Doomed = new List<GameObject>();
        internal string SceneToLoad;

        /// <summary>Destroys every object of the old scene and builds the one registered under the name.</summary>
        public void Load(string scene)
        {
            Current = this;
            foreach (var root in Roots()) root.Remove();
            Scenes[scene]();
            foreach (var root in Roots()) root.Wake();
        }

        /// <summary>A mouse button pressed in the next frame, on the target (left button) or anywhere.</summary>
        public void Click(int button, GameObject target)
        {
            Button = button;
            Clicked = target;
        }

        public void Step()
        {
            Current = this;
            Frame++;
            Events?.Invoke();
            foreach (var behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            if (Button == 0 && Clicked != null && Clicked.activeInHierarchy)
            {
                foreach (var button in Clicked.components.OfType<UI.Button>()) button.onClick.Invoke();
                foreach (var handler in Clicked.components.OfType<EventSystems.IPointerClickHandler>())
                    handler.OnPointerClick(new EventSystems.PointerEventData());
            }
            foreach (var behaviour in Behaviours().Where(b => b.started)) Send(behaviour, "Update");
            foreach (var coroutine in Coroutines.ToList())
            {
                // Only a destroyed owner ends a coroutine here; Unity also stops a behaviour's
                // coroutines when its GameObject is deactivated.
                if (coroutine.Owner == null) Coroutines.Remove(coroutine);
                else if (Frame >= coroutine.ResumeFrame) coroutine.Step();
            }
            Button = -1;
            Clicked = null;
            foreach (var doomed in Doomed.ToList()) doomed.Remove();
            Doomed.Clear();
            if (SceneToLoad != null)
            {
                var scene = SceneToLoad;
                SceneToLoad = null;
                Load(scene);
            }
        }

        internal IEnumerable<GameObject> Active() => Objects.Where(o => o.activeInHierarchy).ToList();

        List<GameObject> Roots() => Objects.Where(o => o.transform.parent == null).ToList();

        List<MonoBehaviour> Behaviours() => Active().SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        /// <summary>Calls a message such as Awake or Update by name, private ones too, as Unity does.</summary>
        internal static void Send(object target, string message)
        {
            for (var type = target.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                try { method.Invoke(target, null); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                return;
            }
        }
    }

    public class Object
    {
        public string name { get; set; }
        internal bool destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        static Object Live(Object o) => o is null || o.destroyed ? null : o;
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Copies the hierarchy; references inside it, Button listeners too, point at the copies.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            // Only a GameObject can be copied. A component passed in throws InvalidCastException,
            // whereas Unity copies its GameObject and returns the matching component.
            var copy = Copy((GameObject)(Object)original, map);
            copy.name += "(Clone)";
            foreach (var pair in map.Where(p => p.Key is Component))
                for (var type = pair.Key.GetType(); type != typeof(Component); type = type.BaseType)
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                        {
                            var value = field.GetValue(pair.Key);
                            if (value is Object o && map.TryGetValue(o, out var mapped)) value = mapped;
                            else if (value is UI.Button.ButtonClickedEvent clicked) value = clicked.Copy(map);
                            field.SetValue(pair.Value, value);
                        }
            if (copy.world != null) copy.Wake();
            return (T)(Object)copy;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { tag = original.tag, activeSelf = original.activeSelf };
            map[original] = copy;
            map[original.transform] = copy.transform;
            foreach (var component in original.components.Skip(1)) map[component] = copy.AddComponent(component.GetType());
            foreach (var child in original.transform.children) Copy(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        /// <summary>Done at the end of the frame, children with it.</summary>
        public static void Destroy(Object obj)
        {
            // A component passed in throws InvalidCastException here, whereas Unity removes just
            // that component.
            var gameObject = (GameObject)obj;
            gameObject.world?.Doomed.Add(gameObject);
        }

        public static T FindObjectOfType<T>() where T : Object =>
            World.Current.Active().SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public bool activeSelf = true;
        /// <summary>What the host prints and clicks it by.</summary>
        public readonly int id;
        internal readonly World world;
        internal readonly List<Component> components = new List<Component>();

        /// <summary>Made in the current world's scene; made with no current world, it is an asset (a prefab).</summary>
        public GameObject(string name)
        {
            this.name = name;
            AddComponent(typeof(RectTransform));
            world = World.Current;
            if (world == null) return;
            world.Objects.Add(this);
            id = ++world.NextId;
        }

        public RectTransform transform => (RectTransform)components[0];

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.owner = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value)
        {
            if (activeSelf == value) return;
            if (!value) Sleep();
            activeSelf = value;
            if (value && world != null) Wake();
        }

        /// <summary>
        /// This matches by name alone; Unity treats a name containing '/' as a path through the
        /// hierarchy.
        /// </summary>
        public static GameObject Find(string name) => World.Current.Active().FirstOrDefault(o => o.name == name);

        /// <summary>
        /// An undefined tag gives an empty array here, whereas Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => World.Current.Active().Where(o => o.tag == tag).ToArray();

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        IEnumerable<MonoBehaviour> Behaviours() => Tree().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        /// <summary>Awake once, then OnEnable, on the behaviours of the active part of the hierarchy.</summary>
        internal void Wake()
        {
            foreach (var behaviour in Behaviours())
            {
                if (!behaviour.awake) World.Send(behaviour, "Awake");
                behaviour.awake = true;
                if (!behaviour.enabledCalled) World.Send(behaviour, "OnEnable");
                behaviour.enabledCalled = true;
            }
        }

        void Sleep()
        {
            foreach (var behaviour in Behaviours().Where(b => b.enabledCalled))
            {
                behaviour.enabledCalled = false;
                World.Send(behaviour, "OnDisable");
            }
        }

        internal void Remove()
        {
            if (destroyed) return;
            Sleep();
            foreach (var gameObject in Tree().ToList())
            {
                gameObject.destroyed = true;
                foreach (var component in gameObject.components) component.destroyed = true;
                world.Objects.Remove(gameObject);
            }
            transform.SetParent(null, false);
        }
    }

    public class Component : Object
    {
        internal GameObject owner;
        public GameObject gameObject => owner;
        public RectTransform transform => owner.transform;
        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>() =>
            owner.Tree().Where(o => o.activeInHierarchy).SelectMany(o => o.components).OfType<T>().FirstOrDefault();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour
    {
        internal bool awake, enabledCalled, started;

        /// <summary>Runs the first step at once; the rest ends with this behaviour.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { Owner = this, Routine = routine };
            owner.world.Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour Owner;
        internal IEnumerator Routine;
        internal int ResumeFrame;

        internal void Step()
        {
            var world = Owner.gameObject.world;
            if (!Routine.MoveNext())
            {
                world.Coroutines.Remove(this);
                return;
            }
            // Waits are whole frames of 0.05 s: WaitForSeconds(0.5f) gives Ceiling(10 - 0.001) =
            // 10 frames, and any other yield waits one frame. Unity waits on scaled time instead.
            var wait = Routine.Current is WaitForSeconds w ? (int)Math.Ceiling(w.seconds / Time.deltaTime - 0.001) : 1;
            ResumeFrame = world.Frame + Math.Max(1, wait);
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class ScriptableObject : Object { }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            // worldPositionStays is ignored and anchoredPosition never changes, whereas Unity
            // keeps the world position when it is true.
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        public int GetSiblingIndex() => parent == null ? 0 : parent.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parent == null) return;
            parent.children.Remove(this);
            parent.children.Insert(Math.Min(index, parent.children.Count), this);
        }

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public Transform GetChild(int index) => children[index];
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }
        public override string ToString() => $"({x}, {y})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public class Canvas : Behaviour { }
    public class Camera : Behaviour { }
    public class Sprite : Object { }

    public class Animator : Behaviour
    {
        public string trigger;
        /// <summary>
        /// Only the last trigger name is stored; no animation or state machine runs, unlike Unity's
        /// Animator.
        /// </summary>
        public void SetTrigger(string name) => trigger = name;
    }

    public static class Input
    {
        public static bool GetMouseButtonDown(int button) => World.Current.Button == button;
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.05 seconds, whereas Unity measures each frame's real duration.
        /// </summary>
        public static float deltaTime => 0.05f;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Debug
    {
        /// <summary>
        /// Writes to standard output, the stream the host's Main prints to, so log lines mix with
        /// Show's report. Unity sends them to its console and log file.
        /// </summary>
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class RectTransformUtility
    {
        /// <summary>The screen point, with its origin at the Canvas centre, less the rect's summed positions.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // The camera is ignored and true is always returned, whereas Unity returns false when
            // the point can't reach the rect's plane.
            localPoint = screenPoint;
            for (Transform t = rect; t != null; t = t.parent) localPoint -= ((RectTransform)t).anchoredPosition;
            return true;
        }
    }

    public class SerializeField : Attribute { }
    public class CreateAssetMenu : Attribute { }
    public class Multiline : Attribute { }
    public class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Done at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => World.Current.SceneToLoad = sceneName;
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position;
        public Camera pressEventCamera;
    }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler { void OnDrag(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour
    {
        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        public class ButtonClickedEvent
        {
            readonly List<Action> listeners = new List<Action>();
            public void AddListener(Action call) => listeners.Add(call);
            public void Invoke() { foreach (var call in listeners.ToList()) call(); }

            internal ButtonClickedEvent Copy(Dictionary<Object, Object> map)
            {
                var copy = new ButtonClickedEvent();
                foreach (var call in listeners)
                    copy.listeners.Add(call.Target is Object target && map.TryGetValue(target, out var mapped)
                        ? (Action)Delegate.CreateDelegate(typeof(Action), mapped, call.Method) : call);
                return copy;
            }
        }
    }
}
