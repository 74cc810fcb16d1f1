// Stand-in for the Unity player loop (no engine here): keeps the scene's objects, calls the
// scripts' messages in Unity's order each frame, runs coroutines and destroys at the end of a frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static bool loading;

        static readonly Dictionary<(Type, string, int), MethodInfo> messages = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>
        /// A script's message method by name, whatever its access, on the type or a base type.
        /// </summary>
        static MethodInfo FindMessage(Type type, string message, int argCount)
        {
            var key = (type, message, argCount);
            if (messages.TryGetValue(key, out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == message && m.GetParameters().Length == argCount && !m.IsAbstract)
                    {
                        found = m;
                        break;
                    }
                if (found != null)
                    break;
            }
            messages[key] = found;
            return found;
        }

        internal static void Send(Component c, string message, params object[] args)
        {
            if (!(c is MonoBehaviour))
                return;
            MethodInfo method = FindMessage(c.GetType(), message, args.Length);
            if (method == null)
                return;
            try
            {
                object result = method.Invoke(c, args);
                // Any message whose method returns an IEnumerator is started as a coroutine here;
                // Unity allows this only for some messages, such as Start, and not for Awake or
                // Update.
                if (result is IEnumerator routine && c.gameObject.activeInHierarchy)
                    ((MonoBehaviour)c).StartCoroutine(routine);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static bool Live(Component c)
        {
            return !c.destroyed && !c.pendingDestroy && !c.gameObject.pendingDestroy && c.gameObject.activeInHierarchy
                && (!(c is Behaviour b) || b.enabled);
        }

        internal static void AwakeAndEnable(Component c)
        {
            if (loading || c.destroyed || !c.gameObject.activeInHierarchy)
                return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !b.enableNotified && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                b.enableNotified = true;
                Send(c, "OnEnable");
            }
        }

        internal static void Disable(Component c)
        {
            if (c is Behaviour b && b.enableNotified)
            {
                b.enableNotified = false;
                Send(c, "OnDisable");
            }
        }

        /// <summary>
        /// Awake and OnEnable for each component that has just become active, parents first.
        /// </summary>
        internal static void Activate(GameObject go)
        {
            if (loading || !go.activeInHierarchy)
                return;
            foreach (Component c in go.components.ToArray())
                AwakeAndEnable(c);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    Activate(child.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                Disable(c);
            foreach (Transform child in go.transform.children.ToArray())
                Deactivate(child.gameObject);
            foreach (Coroutine routine in coroutines)
                if (!routine.owner.gameObject.activeInHierarchy)
                    routine.done = true;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        Disable(c);
                foreach (Component c in go.components.ToArray())
                    DestroyNow(c);
                if (go.transform.parent != null)
                    go.transform.parent.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                Disable(c);
                if (c.awoken)
                    Send(c, "OnDestroy");
                c.destroyed = true;
                // By reference: a script may override Equals (FishAI3D compares FishIDs).
                components.RemoveAll(x => ReferenceEquals(x, c));
                if (!(c is Transform))
                    c.gameObject.components.RemoveAll(x => ReferenceEquals(x, c));
                foreach (Coroutine routine in coroutines)
                    if (ReferenceEquals(routine.owner, c))
                        routine.done = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        /// <summary>
        /// Like Unity's serializer, a new component has no null string, array, List or
        /// serializable field that is public or [SerializeField].
        /// </summary>
        internal static void FillSerializedDefaults(object target)
        {
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                if (field.GetValue(target) != null)
                    continue;
                Type type = field.FieldType;
                object value = null;
                if (type == typeof(string))
                    value = string.Empty;
                else if (type.IsArray)
                    value = Array.CreateInstance(type.GetElementType(), 0);
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    value = Activator.CreateInstance(type);
                else if (IsSerializableClass(type) && type.GetConstructor(Type.EmptyTypes) != null)
                    value = Activator.CreateInstance(type);
                if (value != null)
                    field.SetValue(target, value);
            }
        }

        static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);
        }

        static readonly Dictionary<Type, List<FieldInfo>> serializedFields = new Dictionary<Type, List<FieldInfo>>();

        static List<FieldInfo> SerializedFields(Type type)
        {
            if (serializedFields.TryGetValue(type, out List<FieldInfo> fields))
                return fields;
            fields = new List<FieldInfo>();
            // The engine's own components keep all their state; a script keeps what Unity serializes.
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), true) || t.Assembly == typeof(Engine).Assembly))
                        fields.Add(f);
            serializedFields[type] = fields;
            return fields;
        }

        /// <summary>
        /// Clones a GameObject with its children and components, or the GameObject of a component
        /// (returning the clone's component). Serialized fields are copied; references to parts
        /// of the original point into the clone.
        /// </summary>
        internal static Object Clone(Object original)
        {
            GameObject source = original is Component oc ? oc.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool wasLoading = loading;
            loading = true;
            GameObject copy = CloneTree(source, null, map);
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    foreach (FieldInfo f in SerializedFields(from.GetType()))
                        f.SetValue(pair.Value, CopyValue(f.GetValue(from), map, 0));
            loading = wasLoading;
            copy.name = source.name + "(Clone)";
            Activate(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            if (parent != null)
                copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            var used = new HashSet<Component>(ReferenceEqualityComparer.Instance);
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                // One that RequireComponent has already added is used, once (by reference:
                // a script may override Equals).
                Component cc = copy.components.Find(x => x.GetType() == c.GetType() && !used.Contains(x));
                if (cc == null)
                    cc = copy.AddComponent(c.GetType());
                used.Add(cc);
                if (c is Behaviour b)
                    ((Behaviour)cc).enabled = b.enabled;
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
                if (!child.destroyed)
                    CloneTree(child.gameObject, copy.transform, map);
            if (!source.activeSelf)
                copy.SetActive(false);
            return copy;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null || depth > 8)
                return value;
            if (value is Object o)
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            Type type = value.GetType();
            if (type.IsValueType || value is string)
                return value;
            if (value is Array array)
            {
                Array result = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    result.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return result;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList result = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    result.Add(CopyValue(item, map, depth + 1));
                return result;
            }
            if (IsSerializableClass(type))
            {
                object result = Activator.CreateInstance(type, true);
                foreach (FieldInfo f in SerializedFields(type))
                    f.SetValue(result, CopyValue(f.GetValue(value), map, depth + 1));
                return result;
            }
            // A value of a type Unity doesn't serialize, such as a Dictionary in a public field,
            // is shared with the original here; Unity's Instantiate leaves such a field at the new
            // object's initial value.
            return value;
        }

        internal static GameObject FindPath(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            GameObject found = null;
            foreach (GameObject go in objects)
                if (go.transform.parent == null && go.name == parts[0] && !go.pendingDestroy)
                    found = Reachable(found, go);
            for (int i = 1; i < parts.Length && found != null; i++)
            {
                GameObject next = null;
                foreach (Transform child in found.transform)
                    if (child.gameObject.name == parts[i] && !child.gameObject.pendingDestroy)
                        next = Reachable(next, child.gameObject);
                found = next;
            }
            return found;
        }

        // Of two objects of one name, the first, unless only the other is active.
        static GameObject Reachable(GameObject first, GameObject other)
        {
            return first == null || (!first.activeSelf && other.activeSelf) ? other : first;
        }

        static void SendAll(string message)
        {
            foreach (Component c in components.ToArray())
                if (c.started && Live(c))
                    Send(c, message);
        }

        /// <summary>
        /// One frame: Start for new scripts, FixedUpdate, Update, coroutines, LateUpdate, the
        /// cameras' OnPreRender and OnPostRender, then the destroys of the frame.
        /// </summary>
        internal static void Frame()
        {
            Time.Advance();
            bool any = true;
            while (any)
            {
                any = false;
                foreach (Component c in components.ToArray())
                    if (!c.started && c is MonoBehaviour && c.awoken && Live(c))
                    {
                        c.started = true;
                        any = true;
                        Send(c, "Start");
                    }
            }
            // FixedUpdate runs exactly once per frame here; Unity runs it on a fixed timestep, so
            // zero, one or several times in a frame.
            SendAll("FixedUpdate");
            SendAll("Update");
            foreach (Coroutine routine in coroutines.ToArray())
                if (!routine.done && routine.Ready())
                    routine.Advance();
            coroutines.RemoveAll(r => r.done);
            SendAll("LateUpdate");
            foreach (Component c in components.ToArray())
                if (c is Camera && Live(c))
                {
                    foreach (Component s in c.gameObject.components.ToArray())
                        if (s.started && Live(s))
                            Send(s, "OnPreRender");
                    foreach (Component s in c.gameObject.components.ToArray())
                        if (s.started && Live(s))
                            Send(s, "OnPostRender");
                }
            // Destroys take effect only after OnPreRender and OnPostRender; Unity finishes them
            // after the Update loop, before rendering.
            EndOfFrame();
            Input.EndFrame();
        }

        internal static void EndOfFrame()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in batch)
                    DestroyNow(obj);
            }
        }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (Component c in components.ToArray())
                if (c.awoken && Live(c))
                    Send(c, message, args);
        }

        internal static void Clear()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null)
                    DestroyNow(go);
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        int waitFrame = -1;
        float resumeTime;
        object waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            if (Time.frameCount <= waitFrame || Time.time < resumeTime)
                return false;
            if (waitFor is Coroutine other)
                return other.done;
            if (waitFor is CustomYieldInstruction custom)
                return !custom.keepWaiting;
            if (waitFor is AsyncOperation operation)
                return operation.isDone;
            return true;
        }

        /// <summary>
        /// Runs until the next yield; a yielded IEnumerator runs nested, to its end first.
        /// </summary>
        internal void Advance()
        {
            waitFor = null;
            resumeTime = 0;
            waitFrame = -1;
            while (!done)
            {
                if (Object.IsNull(owner) || !owner.gameObject.activeInHierarchy)
                {
                    done = true;
                    return;
                }
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                        done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (current is WaitForSeconds wait)
                    resumeTime = Time.time + wait.seconds;
                else if (current is Coroutine || current is CustomYieldInstruction || current is AsyncOperation)
                    waitFor = current;
                else
                    waitFrame = Time.frameCount;
                return;
            }
        }
    }
}
