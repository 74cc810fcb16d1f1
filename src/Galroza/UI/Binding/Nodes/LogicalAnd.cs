/*
 * Boolean combiner nodes that read their bool inputs on each Refresh and publish the result. The
 * two- and four-input forms combine all their inputs directly. The five-input form starts from
 * true and folds in only the inputs that are set, so it outputs true when none are set.
 */
using UnityEngine;

namespace Galroza.UI.Binding.Nodes {
	[AddComponentMenu("")]
	[AddNodeMenu("Logic/And", int.MaxValue)]
	public class LogicalAnd : BinderNode {
		[RestrictType(typeof(bool))]
		[NodeInput]
		public BindReference First = new BindReference();

		[RestrictType(typeof(bool))]
		[NodeInput]
		public BindReference Second = new BindReference();

		[NodeOutput]
		public readonly Bindable<bool> Output = new Bindable<bool>();

		public override void Refresh() {
			// && short-circuits, so Second is not read when First is false.
			Output.Value = First.GetValue<bool>() && Second.GetValue<bool>();
		}
	}

	[AddComponentMenu("")]
	[AddNodeMenu("Logic/And Multiple", int.MaxValue)]
	public class LogicalAndMultiple : BinderNode {
		[RestrictType(typeof(bool))]
		[NodeInput]
		public BindReference First = new BindReference();

		[RestrictType(typeof(bool))]
		[NodeInput]
		public BindReference Second = new BindReference();

		[RestrictType(typeof(bool))]
		[NodeInput]
		public BindReference Third = new BindReference();

		[RestrictType(typeof(bool))]
		[NodeInput]
		public BindReference Fourth = new BindReference();

		[RestrictType(typeof(bool))]
		[NodeInput]
		public BindReference Fifth = new BindReference();

		[NodeOutput]
		public Bindable<bool> Output = new Bindable<bool>();

		/// <summary>
		/// Example: with First set to true, Third set to false and the rest unset, the result is
		/// true &amp;&amp; false = false; with only First set to true, it is true.
		/// </summary>
		public override void Refresh() {
			// Using bool and for operation as the default to allow any set of inputs to be supported.
			bool outputValue = true;

			// AND the result of every input that is set
			if (First.IsSet)
				outputValue = outputValue && First.GetValue<bool>();

			// Once outputValue is false, && skips the remaining GetValue calls, though each IsSet
			// is still checked.
			if (Second.IsSet)
				outputValue = outputValue && Second.GetValue<bool>();

			if (Third.IsSet)
				outputValue = outputValue && Third.GetValue<bool>();

			if (Fourth.IsSet)
				outputValue = outputValue && Fourth.GetValue<bool>();

			if (Fifth.IsSet)
				outputValue = outputValue && Fifth.GetValue<bool>();

			Output.Value = outputValue;
		}
	}

	[AddComponentMenu("")]
	[AddNodeMenu("Logic/AnyOf", int.MaxValue)]
	public class LogicalAnyOf : BinderNode {
		[RestrictType(typeof(bool))]
		[NodeInput]
		public BindReference First = new BindReference();

		[RestrictType(typeof(bool))]
		[NodeInput]
		public BindReference Second = new BindReference();

		[RestrictType(typeof(bool))]
		[NodeInput]
		public BindReference Third = new BindReference();

		[RestrictType(typeof(bool))]
		[NodeInput]
		public BindReference Fourth = new BindReference();

		[NodeOutput]
		public readonly Bindable<bool> Output = new Bindable<bool>();

		public override void Refresh() {
			// || stops at the first true input, so later inputs are not read; for example, a true
			// First returns true without touching Second through Fourth.
			Output.Value = First.GetValue<bool>() || Second.GetValue<bool>() || Third.GetValue<bool>() || Fourth.GetValue<bool>();
		}
	}
}
