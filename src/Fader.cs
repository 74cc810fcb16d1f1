/*
 * Fades a UI element in over half a second when it is enabled or asked to, holds it visible for
 * showTimerMax seconds, then fades it out. Calling FadeIn while the element is shown only restarts
 * the hold time, and Update counts that time only once a fade-in has begun.
 */
using UnityEngine;
using System.Collections;

public class Fader : MonoBehaviour
{
    float showTimer;
    bool fading;
    CanvasRenderer canvas;
    public float showTimerMax = 2.0f;

    public void Start()
    {
        canvas = GetComponent<CanvasRenderer>();
        canvas.SetAlpha(0);
    }

    public void OnEnable()
    {
        // When not already fading, starting 2 seconds below zero lengthens the hold after
        // enabling: with showTimerMax 2 the element stays up about 4 seconds plus fade time.
        showTimer -= 2.0f;
        FadeIn();
    }

    void Update()
    {
        if (!fading)
            return;

        showTimer += Time.deltaTime;

        if(showTimer > showTimerMax)
        {
            fading = false;
            showTimer = 0.0f;
            StartCoroutine(FadeTo(0.0f, 0.5f));
        }
    }

    public void FadeIn()
    {
        // If we are already fading we just need to keep resetting the fade timer
        if(fading)
        {
            showTimer = 0.0f;
            return;
        }

        StartCoroutine(FadeTo(1.0f, 0.5f));
        fading = true;
    }

    IEnumerator FadeTo(float aValue, float aTime)
    { 
        // OnEnable runs before Start, so the first fade can begin before canvas is set; waiting
        // one frame lets Start assign it.
        if(canvas == null)
        {
            yield return null;
        }
        
        // The Lerp starts from the alpha at this moment, so a fade that begins part way continues
        // from there; t reaches 1 after aTime seconds, so 0.5 s is about 30 frames at 60 fps.
        float alpha = canvas.GetAlpha();
        var t = 0.0f;
        while (t < 1)
        {
            var newAlpha = Mathf.Lerp(alpha, aValue, t);
            canvas.SetAlpha(newAlpha);
            yield return null;
            t += Time.deltaTime / aTime;
        }
        // Snaps to the exact target, because the loop ends as soon as t reaches 1 and its last
        // Lerp used a smaller t.
        canvas.SetAlpha(aValue);
    }
}
