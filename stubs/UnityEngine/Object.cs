// Stand-in for UnityEngine's scene objects (no engine here): Object, GameObject, Component,
// Transform, Behaviour and MonoBehaviour, run frame by frame by Engine and drawn by nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string objectName = string.Empty;
        internal bool destroyed;
        internal bool pendingDestroy;

        public string name
        {
            get { return this is Component c ? c.gameObject.objectName : objectName; }
            set { if (this is Component c) c.gameObject.objectName = value; else objectName = value; }
        }

        public HideFlags hideFlags { get; set; }

        internal static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        /// <summary>
        /// Takes effect at the end of the frame, with OnDisable and OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Destroying a Transform is silently ignored in this stub; Unity refuses it too, but
            // it also logs an error.
            if (IsNull(obj) || obj.pendingDestroy || obj is Transform)
                return;
            obj.pendingDestroy = true;
            Engine.pendingDestroy.Add(obj);
        }

        public static Object FindObjectOfType(Type type, bool includeInactive = false)
        {
            // Only components are searched in this stub, so asking for GameObject gives null,
            // while Unity can return an active GameObject for that type.
            foreach (Component c in Engine.components)
                if (!c.destroyed && type.IsInstanceOfType(c) && (includeInactive || c.gameObject.activeInHierarchy))
                    return c;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object Instantiate(Object original)
        {
            return Engine.Clone(original);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original);
        }

    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            Transform t = new Transform();
            t.gameObjectField = this;
            components.Add(t);
            Engine.objects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (Type type in components)
                AddComponent(type);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// This stub accepts any string as a tag; Unity throws when a tag that is not defined in
        /// its tag list is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == active)
                return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (!was && now)
                Engine.Activate(this);
            else if (was && !now)
                Engine.Deactivate(this);
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component c in components)
                if (!c.destroyed && c is T t)
                    found.Add(t);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            // This stub walks through inactive parents as well, while Unity's overload without
            // includeInactive returns only components on active GameObjects.
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default(T);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type required in require.types)
                    if (required != null && GetComponent(required) == null)
                        AddComponent(required);

            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectField = this;
            components.Add(c);
            Engine.components.Add(c);
            Engine.FillSerializedDefaults(c);
            if (activeInHierarchy)
                Engine.AwakeAndEnable(c);
            return c;
        }

        /// <summary>
        /// Finds an active object by its path from a root, e.g. "Canvas/Menus/Main".
        /// </summary>
        public static GameObject Find(string path)
        {
            GameObject found = Engine.FindPath(path);
            return found != null && found.activeInHierarchy ? found : null;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectField;
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get { return gameObjectField; } }
        public Transform transform { get { return gameObjectField.transform; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public bool CompareTag(string tag) { return gameObject.CompareTag(tag); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
    }

    public class Behaviour : Component
    {
        bool enabledField = true;
        internal bool enableNotified;

        public bool enabled
        {
            get { return enabledField; }
            set
            {
                if (value == enabledField)
                    return;
                enabledField = value;
                if (value)
                    Engine.AwakeAndEnable(this);
                else
                    Engine.Disable(this);
            }
        }

    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Runs the routine to its first yield at once; it goes on each frame while this object
        /// is active.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine coroutine = new Coroutine(this, routine);
            Engine.coroutines.Add(coroutine);
            coroutine.Advance();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine routine in Engine.coroutines)
                if (ReferenceEquals(routine.owner, this))
                    routine.done = true;
        }

    }

    public class Transform : Component, IEnumerable
    {
        Transform parentField;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 localPositionField = Vector3.zero;
        Quaternion localRotationField = Quaternion.identity;
        Vector3 localScaleField = Vector3.one;

        public Transform parent
        {
            get { return parentField; }
            set { SetParent(value); }
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, parentField))
                return;
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool was = gameObject.activeInHierarchy;

            if (parentField != null)
                parentField.children.Remove(this);
            parentField = parent;
            if (parent != null)
                parent.children.Add(this);

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = parent != null ? parent.lossyScale : Vector3.one;
                localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
            }

            bool now = gameObject.activeInHierarchy;
            if (!was && now)
                Engine.Activate(gameObject);
            else if (was && !now)
                Engine.Deactivate(gameObject);
        }

        /// <summary>
        /// A child by name, or by a path of names such as "Menus/Main".
        /// </summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                    if (!child.destroyed && child.gameObject.name == part)
                    {
                        next = child;
                        break;
                    }
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        public Vector3 localPosition { get { return localPositionField; } set { localPositionField = value; } }
        public Quaternion localRotation { get { return localRotationField; } set { localRotationField = value; } }
        public Vector3 localScale { get { return localScaleField; } set { localScaleField = value; } }

        public Vector3 lossyScale
        {
            get { return parentField == null ? localScaleField : Vector3.Scale(parentField.lossyScale, localScaleField); }
        }

        public Vector3 position
        {
            get { return parentField == null ? localPositionField : parentField.TransformPoint(localPositionField); }
            set { localPositionField = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentField == null ? localRotationField : parentField.rotation * localRotationField; }
            set { localRotationField = parentField == null ? value : Quaternion.Inverse(parentField.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRotationField.eulerAngles; }
            set { localRotationField = Quaternion.Euler(value); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }
    }
}
