/*
 * Closes the generic Constant over Color so this node can carry its own node menu attribute.
 */
using Galroza.UI.Binding.Nodes;
using UnityEngine;

namespace Galroza.UI.Binding.Nodes {
	[AddComponentMenu("")]
	[AddNodeMenu("Constants/Colour", int.MaxValue)]
	public class ConstantColour : Constant<Color> { }
}
