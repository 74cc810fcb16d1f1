using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class AutoStretchSprite : MonoBehaviour
{
    public bool KeepAspectRatio = true;
    public bool ExecuteOnUpdate = true;

    void Start()
    {
        Resize(KeepAspectRatio);
    }

    /// <summary>
    /// Runs at the physics rate, so the sprite follows screen size or orientation changes.
    /// </summary>
    void FixedUpdate()
    {
        if (ExecuteOnUpdate)
        {
            Resize(KeepAspectRatio);
        }
    }

    void Resize(bool keepAspect = false)
    {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();

		// Reset the scale for determining width and height
        transform.localScale = new Vector3(1, 1, 1);

        // Get our sprite's dimensions
        float width = sr.sprite.bounds.size.x;
        float height = sr.sprite.bounds.size.y;

        // An orthographic size of 5 gives 10 units of height. At 1920x1080 the width is 10 / 1080
        // * 1920, about 17.78.
        float worldScreenHeight = Camera.main.orthographicSize * 2f;
        float worldScreenWidth = (worldScreenHeight / Screen.height) * Screen.width;

		// Scale our width/height by the targeted camera world space dimensions... 
        Vector3 targetScale = new Vector3(1f, 1f, 1f);
        if (keepAspect) {
            // The axis needing the larger stretch gets an exact fit, and the other axis takes the
            // same scale, so the sprite keeps its proportions.
            if (worldScreenWidth / width > worldScreenHeight / height) {
                targetScale.x = worldScreenWidth / width;
                targetScale.y = targetScale.x;
            } else {
                targetScale.y = worldScreenHeight / height;
                targetScale.x = targetScale.y;
            }
        } else {
            // A 4x2 sprite on a 17.78x10 view scales to about 4.44 by 5.
            targetScale.x = worldScreenWidth / width;
            targetScale.y = worldScreenHeight / height;
        }
        transform.localScale = targetScale;
    }
}
