using UnityEngine;
using System.Collections.Generic;

namespace Galroza.UI.Binding
{
  /// <summary>
  /// This component is a binder with a much more extensive list of binder nodes.
  /// </summary>
  [ExecuteInEditMode]
  [AddComponentMenu("Galroza UI/Binding/Binder (Advanced)")]
  [DisallowMultipleComponent]
  public class AdvancedBinder : MonoBehaviour
  {

    /// <summary>
    /// Enabling this component re-enables every node that the node editor shows on the same
    /// GameObject, so the binder and its hidden nodes switch on and off together.
    /// </summary>
    protected virtual void OnEnable()
    {
      // Add back all binder nodes because HideFlags.HideInInspector components can't seem to be preserved across domain loads
      List<BinderNode> binders = new List<BinderNode>(GetComponents<BinderNode>()).FindAll(n => { return n.ShowInNodeEditor; });
      foreach (BinderNode node in binders)
      {
        node.enabled = true;
      } //end foreach
    }

    /// <summary>
    /// Mirror of OnEnable and must use the same filter, or nodes enabled there could be left
    /// running after this binder is disabled.
    /// </summary>
    protected virtual void OnDisable()
    {
      // Remove all binder nodes because HideFlags.HideInInspector components can't seem to be preserved across domain loads
      List<BinderNode> binders = new List<BinderNode>(GetComponents<BinderNode>()).FindAll(n => { return n.ShowInNodeEditor; });      
      foreach (BinderNode node in binders)
      {
        node.enabled = false;
      } //end foreach
    }
  }
}
