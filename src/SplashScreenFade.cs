/*
 * Waits WaitingTime seconds, lowers the CanvasGroup alpha by DownTimeSpeed per second, then
 * destroys its GameObject; a speed of 1 fades from full in about a second.
 */
using UnityEngine;
using System.Collections;

public class SplashScreenFade : MonoBehaviour {
    private CanvasGroup group;
    public float WaitingTime = 3f;
    public float DownTimeSpeed = 1f;

    IEnumerator Start()
    {
        group = GetComponent<CanvasGroup>();
        yield return new WaitForSeconds(WaitingTime);
        while(group.alpha > 0)
        {
            group.alpha -= Time.deltaTime * DownTimeSpeed;
            yield return null;
        }
        Destroy(gameObject);
    }
}
