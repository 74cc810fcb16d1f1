using System;

namespace Galroza.UI.Binding {
    /// <summary>
    /// Marks a BindReference field that a node reads from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class NodeInput : Attribute { }

    /// <summary>
    /// Marks a Bindable field that a node writes to.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class NodeOutput : Attribute { }

    /// <summary>
    /// The value type a node input accepts.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RestrictType : Attribute {
        public RestrictType(Type type) {
            Type = type;
        }

        public Type Type { get; private set; }
    }

    /// <summary>
    /// Where a node class is listed in the node editor's menu, and in what order.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class AddNodeMenu : Attribute {
        public AddNodeMenu(string path, int order) {
            Path = path;
            Order = order;
        }

        public string Path { get; private set; }
        public int Order { get; private set; }
    }

    /// <summary>
    /// The value a member shows in the editor before one is set.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class EditorValue : Attribute {
        public EditorValue(object defaultValue) {
            DefaultValue = defaultValue;
        }

        public object DefaultValue { get; private set; }
    }
}
