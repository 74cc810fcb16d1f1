/*
 * Two small nodes: one compares two inputs with Equals, and the other turns an integer count of
 * seconds into a TimeSpan.
 */
using System;
using UnityEngine;

namespace Galroza.UI.Binding.Nodes {
	[AddComponentMenu("")]
	[AddNodeMenu("Equals", int.MaxValue)]
	public class Equality : BinderNode {
		[NodeInput]
		public BindReference First = new BindReference();

		[NodeInput]
		public BindReference Second = new BindReference();

		[NodeOutput]
		public readonly Bindable<bool> Output = new Bindable<bool>();

		public override void Refresh() {
			object lhs = First.GetValue<object>();
			// A null first input yields false even when the second is also null; boxed values
			// compare by value, so 3 equals 3.
			Output.Value = lhs != null ? lhs.Equals(Second.GetValue<object>()) : false;
		}
	}

	[AddComponentMenu("")]
	[AddNodeMenu("Conversions/Int to TimeSpan", int.MaxValue)]
	public class IntToTimeSpan : BinderNode {
		[NodeInput]
		public BindReference Input = new BindReference();

		[NodeOutput]
		public readonly Bindable<TimeSpan> Output = new Bindable<TimeSpan>();

		public override void Refresh() {
			Output.Value = new TimeSpan(0, 0, Input.GetValue<int>());
		}
	}
}
