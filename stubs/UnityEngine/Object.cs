// Stands in for Unity's engine (UnityEngine): Object, GameObject and the components of a scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public class Object
    {
        [SerializeField] string m_Name = "";
        internal bool destroyed;

        public virtual string name { get => m_Name; set => m_Name = value; }

        static bool Alive(Object o) => !(o is null) && !o.destroyed;
        public static implicit operator bool(Object o) => Alive(o);
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other is null && !Alive(this);
        public override int GetHashCode() => base.GetHashCode();

        public static void Destroy(Object obj)
        {
            // Destruction is immediate here, OnDestroy included. Unity's Destroy waits until after
            // the current Update loop.
            if (obj) obj.DestroyNow();
        }

        internal virtual void DestroyNow() => destroyed = true;

        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);

        // host's part: the scene's components of a type, on active objects unless includeInactive
        public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object =>
            Engine.scene.Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        [SerializeField] string m_Tag = "Untagged";
        [SerializeField] bool m_IsActive = true;
        internal readonly List<Component> components = new List<Component>();
        internal bool inScene;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            inScene = true;
            Engine.scene.Add(this);
        }

        /// <summary>
        /// Any string is accepted as a tag in this stub, unlike Unity, which throws for a tag not
        /// defined in the project.
        /// </summary>
        public string tag { get => m_Tag; set => m_Tag = value; }
        public Transform transform => (Transform)components[0];
        public bool activeSelf => m_IsActive;
        public bool activeInHierarchy => m_IsActive && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            m_IsActive = value;
            if (value) Engine.WakeTree(this);
        }

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            Attach(component);
            Engine.Wake(this);
            return component;
        }

        internal void Attach(Component component)
        {
            component.m_GameObject = this;
            components.Add(component);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public static GameObject Find(string name) => Engine.scene.FirstOrDefault(g => g.activeInHierarchy && g.name == name);

        public void SendMessage(string methodName, object value, SendMessageOptions options) => Engine.Send(this, methodName, new[] { value }, options);
        public void SendMessage(string methodName, SendMessageOptions options) => Engine.Send(this, methodName, new object[0], options);

        internal override void DestroyNow()
        {
            foreach (Transform child in transform.children.ToArray()) child.gameObject.DestroyNow();
            transform.parent = null;
            foreach (Component component in components.ToArray()) component.DestroyNow();
            Engine.scene.Remove(this);
            base.DestroyNow();
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform at, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !at.gameObject.activeInHierarchy) return;
            found.AddRange(at.gameObject.components.OfType<T>());
            foreach (Transform child in at.children) Collect(child, includeInactive, found);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_GameObject.SendMessage(methodName, value, options);
        public void SendMessage(string methodName, SendMessageOptions options) => m_GameObject.SendMessage(methodName, options);

        internal override void DestroyNow()
        {
            if (this is MonoBehaviour script && script.awoken) Engine.Call(this, "OnDestroy");
            m_GameObject.components.Remove(this);
            base.DestroyNow();
        }
    }

    public sealed class Transform : Component
    {
        [SerializeField] Vector3 m_Position;
        Transform m_Parent;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// Position is stored per object here, so moving a parent leaves its children in place. In
        /// Unity, children move with their parent.
        /// </summary>
        public Vector3 position { get => m_Position; set => m_Position = value; }
        /// <summary>
        /// Always (0, 0, 1) in this stub, which has no rotation. Unity derives forward from the
        /// rotation.
        /// </summary>
        public Vector3 forward => new Vector3(0f, 0f, 1f);

        public Transform parent
        {
            get => m_Parent;
            set
            {
                m_Parent?.children.Remove(this);
                m_Parent = value;
                value?.children.Add(this);
            }
        }

        /// <summary>
        /// Only a direct child's name matches here, unlike Unity, where a path such as a/b reaches
        /// deeper children.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);
    }

    public class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Call(this, methodName));

        public void StopCoroutine(Coroutine routine) => routine.done = true;
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator body;
        internal bool done;
        internal int frame;
        internal double until;
        internal Func<bool> waitWhile;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitWhile
    {
        internal readonly Func<bool> predicate;

        public WaitWhile(Func<bool> predicate) => this.predicate = predicate;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }
}
