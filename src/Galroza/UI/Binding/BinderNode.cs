/*
 * Base class for binding nodes. On Awake it uses reflection to collect the value of each public
 * instance field whose type is BindReference. While enabled in play mode, it starts each reference
 * listening and calls Refresh whenever a reference reports a change. The listening flag pairs
 * OnEnable with OnDisable, so each handler is added once and removed once. Nodes shown in the node
 * editor hide themselves from the inspector.
 */
using Galroza.UI.Binding;
using System.Reflection;
using UnityEngine;
using System.Collections.Generic;

namespace Galroza.UI.Binding
{
  [ExecuteInEditMode]
  public abstract class BinderNode : MonoBehaviour
  {
    public virtual bool ShowInNodeEditor
    {
      get { return true; }
    }

    [SerializeField]
    private Vector2 nodePosition;

    [SerializeField]
    private Vector2 pan;

    protected List<BindReference> bindReferences = new List<BindReference>();

    public virtual void Refresh()
    {

    }

    protected virtual void Awake()
    {
      this.bindReferences.Clear();
      foreach (var field in this.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy))
      {
        // The test is exact type equality, so a field declared as a subclass of BindReference is
        // not collected.
        if (field.FieldType == typeof(BindReference))
        {
          this.bindReferences.Add(field.GetValue(this) as BindReference);
        }
      }//end foreach

      SetInspectorVisibility(!ShowInNodeEditor);
    }

    protected virtual void OnEnable()
    {
      if (Application.isPlaying && !this.listening)
      {
        foreach (BindReference reference in this.bindReferences)
        {
          reference.StartListening();
          reference.OnValueChanged += this.Refresh;
        } //end foreach
        this.listening = true; 
      } //end if

      SetInspectorVisibility(!ShowInNodeEditor);
      // Refresh also runs in edit mode, where nothing is listening, so overrides must work without
      // change events.
      Refresh();
    }

    protected virtual void OnDisable()
    {
      if (Application.isPlaying && this.listening)
      {
        foreach (BindReference reference in this.bindReferences)
        {
          reference.StopListening();
          reference.OnValueChanged -= this.Refresh;
        } //end foreach
        this.listening = false;
      } //end if
    }

    protected void SetInspectorVisibility(bool visible)
    {
      this.hideFlags = visible ? HideFlags.None : HideFlags.HideInInspector;
    }

    private bool listening = false;
  }
}
