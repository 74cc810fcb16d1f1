using UnityEngine;

// Attach to game objects to display UI content than shows when we are in the free version
public class FreeVersionUI : MonoBehaviour
{
    public bool ignorePaidCheck;
    public bool showIfAdsEnabled;
    public bool showInFreeVersion = true;

    // Use this for initialization
    void Start()
    {
        // Refresh runs once here. Later updates depend on GameSettings calling it.
        GameSettings.Instance.ObserveFreeVersionUI(this);
        Refresh();
    }

    /// <summary>
    /// Counts as free when FreeVersion is set and there is no paid upgrade or either flag is set.
    /// showInFreeVersion false inverts the result.
    /// </summary>
    public void Refresh()
    {
        // We are in the free version of the app
        if (GameSettings.Instance.FreeVersion && !GameSettings.Instance.HasPaidUpgrade() || 
            GameSettings.Instance.FreeVersion && ignorePaidCheck ||
            GameSettings.Instance.FreeVersion && showIfAdsEnabled)
        {
            gameObject.SetActive(showInFreeVersion);
        }
        else// We are in the paid version of the app
        {
            gameObject.SetActive(!showInFreeVersion);
        }
    }
}
