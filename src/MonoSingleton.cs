/*
 * Stores the first instance of T to run Awake as the static Instance. A later instance logs an
 * error and destroys that component, not its GameObject, unless a subclass overrides the flags.
 * WaitOnInstance yields one frame at a time until Instance is set.
 */
using UnityEngine;
using System.Collections;

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    static public T Instance { get; private set; }

    static public IEnumerator WaitOnInstance() {
        while (Instance == null) {
            yield return null;
        }
    }

    protected virtual bool ErrorOnDuplicate {
        get { return true; }
    }

    protected virtual bool DestroyDuplicate {
        get { return true; }
    }

    protected virtual void Awake() {
        if (Instance == null) {
            Instance = (this as T);
        }
        else {

            if (ErrorOnDuplicate) {
                DebugOutput.LogError("Can only have one instance of singleton type " 
                    + typeof(T).ToString() 
                    + " - Deleting this one :: " + name);
            }
            if (DestroyDuplicate) {
                Destroy(this);
            }
        }
    }
}
