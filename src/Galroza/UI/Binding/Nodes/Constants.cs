using UnityEngine;

namespace Galroza.UI.Binding.Nodes {
    /// <summary>
    /// This component should be attached to the same GameObject as a Galroza Binder.
    /// It makes a constant of any type available for binding purposes by a Galroza Binder.
    /// </summary>
    [AddComponentMenu("")]
    public abstract class Constant<T> : BinderNode {
        // inspector exposed value is set by the user
        [SerializeField]
        private T value;

        /// <summary>
        /// The exposed BindableValue output, where T is this constant's type
        /// Bindable Value is constant for the lifetime of this node.
        /// </summary>
        [NodeOutput]
        public Bindable<T> Output = new Bindable<T>();

        protected Constant() {

        }

        /// <summary>
        /// Setter for this value's inspector exposed value. Getter for this value's inspector exposed value.
        /// </summary>
        public T Value {
            get { return value; }
            // Setting through this property pushes the value to Output. Writing the serialized
            // field directly does not, until Refresh runs.
            set { this.value = value; Refresh(); }
        }

        /// <summary>
        /// Refresh just re-assigns any relevant nodes.
        /// </summary>
        public override void Refresh() {
            // Output keeps the same Bindable instance and only its value changes, so bindings
            // holding it stay connected.
            Output.Value = value;
        }
    }

    /// <summary>
    /// This component should be attached to the same GameObject as a Galroza Binder.
    /// It makes a constant of any type available for binding purposes by a Galroza Binder.
    /// </summary>
    [AddNodeMenu("Constants/Constant Value", int.MaxValue)]
    [AddComponentMenu("")]
    public class ConstantValue : BinderNode {
        // inspector exposed value is set by the user
        [SerializeField]
        int intValue;
        [SerializeField]
        float floatValue;
        [SerializeField]
        bool boolValue;
        [SerializeField]
        string stringValue;

        // The bindable outputs
        [NodeOutput]
        public readonly Bindable<int> IntOutput = new Bindable<int>();
        [NodeOutput]
        public readonly Bindable<float> FloatOutput = new Bindable<float>();
        [NodeOutput]
        public readonly Bindable<bool> BoolOutput = new Bindable<bool>();
        [NodeOutput]
        public readonly Bindable<string> StringOutput = new Bindable<string>();
        // `object` bindableValue is used for null constants, since Convert.ToType(null) will throw and null won't be accepted as any other type
        [NodeOutput]
        public readonly Bindable<object> nullOutput = new Bindable<object>();

        public ConstantValue() {

        }

        /// <summary>
        /// Setter for this value's inspector exposed value. Getter for this value's inspector exposed value.
        /// </summary>
        public int IntValue {
            get { return intValue; }
            set { intValue = value; Refresh(); }
        }
        /// <summary>
        /// Setter for this value's inspector exposed value. Getter for this value's inspector exposed value.
        /// </summary>
        public float FloatValue {
            get { return floatValue; }
            set { floatValue = value; Refresh(); }
        }

        /// <summary>
        /// Setter for this value's inspector exposed value. Getter for this value's inspector exposed value.
        /// </summary>
        public bool BoolValue {
            get { return boolValue; }
            set { boolValue = value; Refresh(); }
        }

        /// <summary>
        /// Setter for this value's inspector exposed value. Getter for this value's inspector exposed value.
        /// </summary>
        public string StringValue {
            get { return stringValue; }
            set { stringValue = value; Refresh(); }
        }

        /// <summary>
        /// Refresh just re-assigns any relevant nodes.
        /// </summary>
        public override void Refresh() {
            // Every Refresh pushes all typed values, whichever one was changed.
            IntOutput.Value = intValue;
            FloatOutput.Value = floatValue;
            BoolOutput.Value = boolValue;
            StringOutput.Value = stringValue;
            // nullOutput is set to null on every refresh, whatever the other values are.
            nullOutput.Value = null;
        }
    }

    [AddNodeMenu("DebugLog", int.MaxValue)]
    [AddComponentMenu("")]
    public class DebugLogNode : BinderNode {
        [NodeInput]
        public BindReference First = new BindReference();
        
        public DebugLogNode() {

        }

        public override void Refresh() {
            // Logs at warning level on each Refresh. The First input's value is not read here.
            DebugOutput.LogWarning(name + " - this object has seen a binding change");
        }
    }
}
