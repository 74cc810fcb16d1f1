/*
 * Gives the attached particle system one start colour, picked at random from five fixed colours,
 * when the option is set.
 */
using UnityEngine;

public class ParticleOptions : MonoBehaviour
{
    public bool randomiseStartColour;
    Color32[] colours = {Color.blue, Color.red, Color.green, Color.yellow, Color.magenta };

    public void Start()
    {
        if (randomiseStartColour)
        {
            // Integer Random.Range excludes its upper bound, so the index runs from 0 to 4.
            GetComponent<ParticleSystem>().startColor = colours[Random.Range(0, colours.Length)];
        }
    }
}
