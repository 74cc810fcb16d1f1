/*
 * Activates at most one scene from the scenes array by index and deactivates the rest, passing the
 * classic-background setting to each scene's SceneId. SetScene takes the index directly, while
 * RefreshScene reads it from the first selected scene item in GameSettings.
 */
using System.Collections.Generic;
using UnityEngine;

public class SceneSettings : MonoSingleton<SceneSettings>
{
    public GameObject[] scenes;

    public void SetScene(int id)
    {
        bool classicEnabled = MonoSingleton<GameSettings>.Instance.IsClassicBackgroundEnabled();

        for (int i = 0; i < scenes.Length; i++)
        {
            bool enabled = false;

            if (i == id)
            {
                enabled = true;
            }

            // Every scene gets NormalMode, inactive ones too, so their Normal and Classic children
            // are reset as well. An index outside the array leaves all scenes disabled.
            scenes[i].SetActive(enabled);
            scenes[i].GetComponent<SceneId>().NormalMode(classicEnabled, enabled);
        }
    }

    public void RefreshScene()
    {
        List<int> selectedScene = MonoSingleton<GameSettings>.Instance.GetSelected(ItemSelectHelper.ItemType.Scene);

        // Only the first selected scene entry is used.
        int sceneId = selectedScene[0];

        bool classicEnabled = MonoSingleton<GameSettings>.Instance.IsClassicBackgroundEnabled();

        for (int i = 0; i < scenes.Length; i++)
        {
            bool enabled = false;

            if (i == sceneId)
            {
                enabled = true;
            }

            scenes[i].SetActive(enabled);
            scenes[i].GetComponent<SceneId>().NormalMode(classicEnabled, enabled);
        }
    }

}
