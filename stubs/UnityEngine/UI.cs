// Stand-in for UnityEngine.UI, UnityEngine.Events and the namespaces the scripts name in `using`
// lines (no engine here): the UI keeps what the scripts set, and nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Listeners added at run time; they are not copied when an object is cloned.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized]
        protected readonly List<Delegate> listeners = new List<Delegate>();

    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
                call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}

namespace UnityEngine.UIElements
{
    public class VisualElement { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
        public Sprite overrideSprite { get; set; }
    }

    public class Text : Graphic
    {
        string textField = string.Empty;

        public virtual string text { get { return textField; } set { textField = value ?? string.Empty; } }
    }

    public class Selectable : UIBehaviour
    {
        Graphic target;

        public bool interactable { get; set; } = true;
        public Graphic targetGraphic { get { return target ?? GetComponent<Graphic>(); } set { target = value; } }
        public Image image { get { return targetGraphic as Image; } set { target = value; } }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool isOnField = true;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>
        /// A change tells onValueChanged, as a tap on the toggle does.
        /// </summary>
        public bool isOn
        {
            get { return isOnField; }
            set
            {
                if (value == isOnField)
                    return;
                isOnField = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
    }

    public class GridLayoutGroup : UIBehaviour
    {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        public Vector2 spacing { get; set; } = Vector2.zero;
    }
}
