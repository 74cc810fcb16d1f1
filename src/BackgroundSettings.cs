/*
 * Stores two colours set in the inspector: a general background colour and a sand colour.
 */
using UnityEngine;

public class BackgroundSettings : MonoBehaviour
{
	public Color32 colour;
	public Color32 sandColour;
}
