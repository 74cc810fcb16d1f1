/*
 * Formats up to three DateTime inputs through a composite format string. The placeholders {0}, {1}
 * and {2} pick the first, second and third date, and a null or empty format yields an empty
 * string.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


namespace Galroza.UI.Binding.Nodes {
	[AddNodeMenu("Custom/Date String Formatter", int.MaxValue)]
	[AddComponentMenu( "" )]
	public class DateStringFormatter : BinderNode {
		[NodeInput]
		public BindReference String = new BindReference();
		[NodeInput]
		public BindReference dateTime1 = new BindReference();
		[NodeInput]
		public BindReference dateTime2 = new BindReference();
		[NodeInput]
		public BindReference dateTime3 = new BindReference();

		[NodeOutput]
		public readonly Bindable<string> Output = new Bindable<string>();

		public override void Refresh() {
			List<System.Object> argsList = new List<System.Object>();
      argsList.Add(dateTime1.GetValue<DateTime>());
      argsList.Add(dateTime2.GetValue<DateTime>());
      argsList.Add(dateTime3.GetValue<DateTime>());

      string format = this.String.GetValue<string>();
      if (string.IsNullOrEmpty(format))
      {
          this.Output.Value = string.Empty;
      }
      else
      {
          // string.Format throws FormatException if the format is malformed or uses an index above
          // 2; "{0:d} to {1:d}", for example, ignores the third date.
          this.Output.Value = string.Format(format, argsList.ToArray());
      }
        }
	}
}
