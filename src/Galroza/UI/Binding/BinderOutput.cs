using Galroza.UI.Binding.Nodes;
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Serialization;

namespace Galroza.UI.Binding {
	[AddComponentMenu("")]
	[AddNodeMenu("Output", 1)]
	public class BinderOutput : BinderNode {
		[NodeInput]
		[FormerlySerializedAs("source")]
		public BindReference Source = new BindReference();
		[FormerlySerializedAs("target")]
		public BindTarget Target = new BindTarget();

		/// <summary>
		/// Skips writing while the component is disabled, leaving the target at its last value.
		/// </summary>
		public override void Refresh() {
			if (Target != null && enabled)
				Target.SetValue(Source.GetValue<object>());
		}
	}

	[AddComponentMenu("Galroza UI/Binding/Binder (Simple)")]
	public class SimpleBinder : BinderOutput {
		/// <summary>
		/// Hidden from the node editor; this variant is used as a standalone component.
		/// </summary>
		public override bool ShowInNodeEditor {
			get { return false; }
		}

		public override void Refresh() {
			if (Target != null && enabled)
				Target.SetValue(Source.GetValue<object>());
		}
	}

	[Serializable]
	public class BindTarget {

		/// <summary>
		/// The object we're outputting to.
		/// </summary>
		[SerializeField]
		private UnityEngine.Object target;

		/// <summary>
		/// The name of the property or member function that we're going to bind to.
		/// </summary>
		[SerializeField]
		private string memberName;

		/// <summary>
		/// Cache the MemberInfo object.
		/// </summary>
		private System.Reflection.MemberInfo member;

		/// <summary>
		/// Cache the type we are outputting.
		/// </summary>
		private System.Type targetType;

		/// <summary>
		/// Has the type been cached?
		/// </summary>
		private bool cached = false;

		[SerializeField]
		private bool filterTargets = true;

		[SerializeField]
		private bool playModeOnly = true;

		public bool IsSet {
			get { return target != null && !String.IsNullOrEmpty(memberName); }
		}

		public UnityEngine.Object Target {
			get {
				return target;
			}
		}

		public string MemberName {
			get {
				return memberName;
			}
		}

		public bool PlayModeOnly {
			get {
				return playModeOnly;
			}
		}

		public void SetTarget(UnityEngine.Object target, string memberName) {
			// Re-resolves the member only when the target or name actually changes, so repeated
			// assignments of the same binding keep the existing cache.
			if (this.target != target || this.memberName != memberName) {
				this.target = target;
				this.memberName = memberName;
				if (IsSet)
					Cache();
			}
		}

		/// <summary>
		/// Set the value of the output object.
		/// </summary>
		/// <param name="value">The value to set on the referenced target.</param>
		public void SetValue(object value) {
			if (!IsSet)
				return;

			// The member is resolved lazily on first use, because serialized fields are filled in
			// without going through SetTarget.
			if (!cached)
				Cache();

			// convert to string if the target type requires
			BindingUtils.SetMemberValue(member, target, targetType == typeof(string) && value != null ? value.ToString() : value);
		}

		/// <summary>
		/// Returns null when no target or member name is set, otherwise the type the bound member
		/// accepts.
		/// </summary>
		public Type GetTargetType() {
			if (IsSet) {
				if (!cached)
					Cache();

				return targetType;
			}

			return null;
		}

		/// <summary>
		/// Assumes target is non-null; every caller checks IsSet first.
		/// </summary>
		private void Cache() {
			// Can't simply use GetProperty method because we want to bind to methods as well.
			member = BindingUtils.GetMemberInfo(target.GetType(), memberName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
			// Marks the cache as filled in no way, so each call to SetValue or GetTargetType that
			// finds cached false resolves the member again.
			targetType = BindingUtils.UnderlyingSetType(member);
		}
	}
}
