using System;

namespace Galroza.UI.Binding {
    /// <summary>
    /// A value that binding nodes read without knowing its type, and listen to.
    /// </summary>
    public interface IBindable {
        void AddListener(Action listener);
        void RemoveListener(Action listener);
        object GetValue();
    }

    /// <summary>
    /// Holds a value and tells its listeners each time Value is set. Reads as its value, so
    /// `bindable && x` and `(int)bindable` work.
    /// </summary>
    [Serializable]
    public class Bindable<T> : IBindable {
        [UnityEngine.SerializeField]
        T value;

        [NonSerialized]
        Action listeners = delegate { };

        public T Value {
            get { return value; }
            set {
                this.value = value;
                listeners();
            }
        }

        public void AddListener(Action listener) {
            listeners += listener;
        }

        public void RemoveListener(Action listener) {
            listeners -= listener;
        }

        public object GetValue() {
            return value;
        }

        public static implicit operator T(Bindable<T> bindable) {
            return bindable.value;
        }

        public override string ToString() {
            return value == null ? string.Empty : value.ToString();
        }
    }
}
