// Stands in for Unity's engine: the player's part around the scripts. Host's part (the example and tests call it):
// load a scene, run frames, set serialized fields as a scene file does, click a UI control by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static bool loading;
        static int frameCount;

        // A new run: the scene that build makes, its serialized fields all set before any Awake.
        public static void LoadScene(Action build)
        {
            scene.Clear();
            toStart.Clear();
            routines.Clear();
            Time.Reset();
            Input.Reset();
            Application.isQuitting = false;
            loading = true;
            try { build(); }
            finally { loading = false; }
            foreach (GameObject go in scene.ToArray()) Wake(go);
        }

        // Takes an object and its children out of the scene: a prefab, which only Instantiate brings in.
        public static void Prefab(GameObject go)
        {
            go.inScene = false;
            scene.Remove(go);
            foreach (Transform child in go.transform.children) Prefab(child.gameObject);
        }

        public static T Set<T>(this T target, string field, object value) where T : Object
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Declared);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return target;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        public static void Frame(float step)
        {
            frameCount++;
            Time.Advance(step);
            foreach (MonoBehaviour script in toStart.ToArray())
            {
                if (script.destroyed) toStart.Remove(script);
                else if (script.enabled && script.gameObject.activeInHierarchy)
                {
                    toStart.Remove(script);
                    script.started = true;
                    if (Call(script, "Start") is IEnumerator routine) StartCoroutine(script, routine);
                }
            }
            // Only Update and LateUpdate are sent each frame. Unity also calls FixedUpdate on its
            // fixed timestep, which this stub never calls.
            Broadcast("Update");
            foreach (Coroutine c in routines.ToArray())
            {
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (!c.done && frameCount > c.frame && Time.now >= c.until && (c.waitWhile == null || !c.waitWhile())) Step(c);
            }
            routines.RemoveAll(c => c.done);
            Broadcast("LateUpdate");
            Input.EndFrame();
        }

        // Frames of step seconds for a while, or until Application.Quit().
        public static void Run(float seconds, float step = 1f / 60f)
        {
            for (int n = (int)Math.Round(seconds / step); n > 0 && !Application.isQuitting; n--) Frame(step);
        }

        // A click on the UI control of that name: a button's onClick, a dropdown's entry; only when interactable and active.
        public static bool Click(string name, int entry = 0)
        {
            UI.Selectable control = Object.FindObjectsOfType<UI.Selectable>(true).LastOrDefault(s => s.name == name);
            if (!control || !control.interactable || !control.gameObject.activeInHierarchy) return false;
            if (control is UI.Button button) button.onClick.Invoke();
            else if (control is UI.Dropdown dropdown) dropdown.value = entry;
            else return false;
            return true;
        }

        static void Broadcast(string message)
        {
            foreach (GameObject go in scene.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour script && script.started && script.enabled && !script.destroyed && go.activeInHierarchy) Call(script, message);
        }

        internal static void WakeTree(GameObject go)
        {
            Wake(go);
            foreach (Transform child in go.transform.children.ToArray()) WakeTree(child.gameObject);
        }

        internal static void Wake(GameObject go)
        {
            if (loading || !go.inScene || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour script && !script.awoken && !script.destroyed)
                {
                    script.awoken = true;
                    toStart.Add(script);
                    // Only Awake is called here. Unity calls OnEnable right after each Awake of an
                    // enabled script and OnDisable on deactivation, and this stub sends neither.
                    Call(script, "Awake");
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var c = new Coroutine { owner = owner, body = body };
            routines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            try
            {
                c.done = !c.body.MoveNext();
            }
            catch (Exception e)
            {
                Debug.Log(e);
                c.done = true;
            }
            c.frame = frameCount;
            c.until = c.body.Current is WaitForSeconds wait ? Time.now + wait.seconds : 0;
            c.waitWhile = (c.body.Current as WaitWhile)?.predicate;
        }

        internal static void Send(GameObject go, string name, object[] args, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MethodInfo m = c is MonoBehaviour ? Method(c.GetType(), name, args.Length) : null;
                if (m != null)
                {
                    received = true;
                    Call(c, m, args);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver) Debug.Log("SendMessage " + name + " has no receiver!");
        }

        // The method of that name with at most argumentCount parameters, private ones and those of base classes too.
        internal static MethodInfo Method(Type type, string name, int argumentCount)
        {
            if (!methods.TryGetValue((type, name, argumentCount), out MethodInfo m))
            {
                for (Type t = type; m == null && t != typeof(Object); t = t.BaseType)
                    m = t.GetMethods(Declared).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= argumentCount);
                methods[(type, name, argumentCount)] = m;
            }
            return m;
        }

        internal static object Call(Object target, string name) => Call(target, Method(target.GetType(), name, 0), new object[0]);

        internal static object Call(Object target, MethodInfo m, object[] args)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
                return null;
            }
        }

        // Instantiate: a copy of the object (a GameObject with its children and components), in the scene and awake.
        internal static Object Clone(Object original)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Object, Object)>();
            GameObject root = original as GameObject ?? (original as Component)?.gameObject;
            if (root is null)
            {
                map[original] = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, map[original], map);
                return map[original];
            }
            GameObject clone = CloneTree(root, null, map, pairs);
            foreach ((Object from, Object to) in pairs) CopyFields(from, to, map);
            clone.name = root.name + "(Clone)";
            WakeTree(clone);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<(Object, Object)> pairs)
        {
            var go = new GameObject(source.name);
            go.transform.parent = parent;
            map[source] = go;
            pairs.Add((source, go));
            foreach (Component c in source.components)
            {
                Component copy = c is Transform ? go.transform : (Component)Activator.CreateInstance(c.GetType(), true);
                if (!(c is Transform)) go.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map, pairs);
            return go;
        }

        // Copies the serialized fields (public or [SerializeField]); references into the copied objects go to their copies.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Declared))
                    if (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object copy) ? copy : o;
                case string _:
                case ValueType _:
                    return value;
                case Array array:
                    Array newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    return newArray;
                case IList list:
                    var newList = (IList)Activator.CreateInstance(list.GetType());
                    foreach (object item in list) newList.Add(CopyValue(item, map));
                    return newList;
                // Any other object is copied field by field here, while Unity copies a plain
                // class's fields only when the class is marked [Serializable].
                default:
                    object instance = Activator.CreateInstance(value.GetType(), true);
                    CopyFields(value, instance, map);
                    return instance;
            }
        }
    }
}
