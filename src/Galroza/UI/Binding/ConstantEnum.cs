/*
 * Outputs a fixed enum value: Awake resolves the stored assembly-qualified type name once, and
 * each Refresh converts the stored integer into that enum type, or outputs null if no type
 * resolved.
 */
using System;
using UnityEngine;

namespace Galroza.UI.Binding {
	[AddNodeMenu("Constants/Constant Enum", int.MaxValue)]
	public class ConstantEnum : BinderNode {
		[SerializeField]
		private int enumValue;

		[SerializeField]
		private string assemblyQualifiedTypeName;

		private Type enumType;

		[NodeOutput]
		public readonly Bindable<Enum> Output = new Bindable<Enum>();

		public override void Refresh() {
			Output.Value = (enumType == null) ? null : (Enum)Enum.ToObject(enumType, enumValue);
		}

		protected override void Awake() {
			base.Awake();

			enumType = !String.IsNullOrEmpty(assemblyQualifiedTypeName) ? Type.GetType(assemblyQualifiedTypeName) : null;
		}
	}
}
