using System;
using UnityEngine;

namespace Galroza.UI.Binding.Nodes {
	/// <summary>
	/// This serves as a base class for conditionals. Because Unity's serialization isn't quite
	/// capable of doing what we want with generic parameters, we need to specialise this class and
	/// add node menus manually. Normally, there'd be a simple way if we could expose node menus from
	/// derived classes, but alas, those attributes are not inherited. Instead, make derived classes
	/// like so:
	/// <code>
	/// [AddNodeMenu("Conditional/Colour")]
	/// public class ConditionalColour : Conditional&lt;Color&gt; { }
	/// </code>
	/// </summary>
	[AddComponentMenu("")]
	public abstract class Conditional<T> : BinderNode {
		/// <summary>
		/// The condition must be a bool; the two branches accept any type and are read as T.
		/// </summary>
		[RestrictType(typeof(bool))]
		[NodeInput]
		public BindReference Input = new BindReference();

		[RestrictType(typeof(object))]
		[NodeInput]
		public BindReference IfTrue = new BindReference();

		[RestrictType(typeof(object))]
		[NodeInput]
		public BindReference IfFalse = new BindReference();

		[NodeOutput]
		public Bindable<T> Output = new Bindable<T>();

		/// <summary>
		/// Only the chosen branch is read; the other input is never evaluated on this refresh.
		/// </summary>
		public override void Refresh() {
			Output.Value = Input.GetValue<bool>() ? IfTrue.GetValue<T>() : IfFalse.GetValue<T>();
		}
	}

	[AddComponentMenu("")]
	[AddNodeMenu("Conditional/Colour", int.MaxValue)]
	public class ConditionalColour : Conditional<Color> { }

	[AddComponentMenu("")]
	[AddNodeMenu("Conditional/String", int.MaxValue)]
	public class ConditionalString : Conditional<string> { }
}
