/*
 * Switches a scene between its Normal and Classic object sets and, when the scene is enabled and
 * has a lightmap assigned, loads its lightmap from Resources.
 */
using UnityEngine;
using UnityEngine.UIElements;
using UnityEngine.Rendering;

public class SceneId : MonoBehaviour
{
    public int id;
    public GameObject Normal;
    public GameObject Classic;
    public Texture2D lightmap;

    public void NormalMode(bool classicEnabled, bool enabled)
    {
        // Classic is shown only for the enabled scene in classic mode; otherwise Normal is active,
        // even on disabled scenes.
        bool isClassic = classicEnabled && enabled;

        Normal.SetActive(!isClassic);
        Classic.SetActive(isClassic);

        if(enabled && lightmap != null)
        {
            LightmapData lightmaps = new LightmapData();
            // The resource folder is numbered id + 1, so id 0 loads from Scene1.
            lightmaps.lightmapFar = Resources.Load("Scenes/Main/Scene" + (id+1).ToString() + "/Lightmap-0_comp_light") as Texture2D;

           

            // This replaces every current lightmap with this single entry.
            LightmapSettings.lightmaps = new LightmapData[1] { lightmaps };
        }
    }


}
