/*
 * Starts and ends a play session by driving the fish and particle poolers and playing a UI click.
 * It also fades the background and sand material colours, and the fog colour, toward a target.
 * SetTargetColour records the target and restarts the fade timer, and Update then blends for up to
 * timeMax seconds. Awake applies the default background at once.
 */
using UnityEngine;
using UnityEngine.Rendering;


public class GameOptions : MonoSingleton<GameOptions> {

    public FishPooler fishPooler;
    public ParticlePooler particlePooler;
    public GameObject backgroundMaterial;
    public GameObject sandMaterial;

    public BackgroundSettings defaultBackground;

    private float currentTime =0;
    public float timeMax = 0.5f;

    private Color32 targetColour = Color.black;
    private Color32 targetSandColour = Color.black;


    private Renderer backgroundRenderer;
    private Renderer islandRenderer;

    protected override void Awake()
    {
        base.Awake();

        backgroundRenderer = backgroundMaterial.GetComponent<Renderer>();
        islandRenderer =sandMaterial.GetComponent<Renderer>();

        // Current and target colours start equal, so Update has nothing to fade at startup.
        SetColour(defaultBackground.colour,defaultBackground.sandColour);
        SetTargetColour(defaultBackground.colour, defaultBackground.sandColour);
        
    }

    public void StartGame()
    {
        MonoSingleton<Ads>.Instance.ShowAd();
        fishPooler.StartFish();
        particlePooler.StartParticles();
        MonoSingleton<GameSettings>.Instance.PlayUIClick();
    }

    public void EndGame()
    {
        fishPooler.EndFish();
        particlePooler.EndParticles();

        MonoSingleton<GameSettings>.Instance.PlayUIClick();
    }
    
    public void SetTargetColour(Color32 colour, Color32 sandColour)
    {

        targetColour = colour;
        targetSandColour = sandColour;

        currentTime = 0;
    }

    private void SetColour(Color32 colour, Color32 sandColour)
    {
        backgroundRenderer.material.color = colour;
        islandRenderer.material.color = sandColour;
        RenderSettings.fogColor = colour;
    }

    public void Update()
    {
        // A black target counts as no target, and the fade stops once the background matches the
        // target.
        if (targetColour == Color.black || targetColour == backgroundRenderer.material.color)
        {
            return;

        }

        if(currentTime > timeMax)
        {
            return;
        }

        currentTime += Time.deltaTime;

        // Each frame blends from the current colour, not the start colour, so the fade eases out.
        // The frame that passes timeMax has i ≥ 1, which Color32.Lerp clamps, so it lands exactly
        // on the target.
        float i = currentTime / timeMax;
        try
        {
            Color32 backColour = Color32.Lerp(backgroundRenderer.material.color, targetColour, i);
            Color32 islandColor = Color32.Lerp(islandRenderer.material.color, targetSandColour, i);

            GameOptions.Instance.SetColour(backColour,islandColor);
        }
        catch(System.Exception)
        {

        }
    }
}
