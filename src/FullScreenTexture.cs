/*
 * Stretches its GUITexture over the whole screen once, in Start, using the screen size at that
 * moment.
 */
using UnityEngine;

public class FullScreenTexture : MonoBehaviour
{

    // Use this for initialization
	void Start()
	{
        GUITexture bgTex = GetComponent<GUITexture>();
        bgTex.pixelInset = new Rect(0, 0, Screen.width, Screen.height); 
	}
}
