using UnityEngine;

public class BattleStartPane : MonoBehaviour
{
    public bool bg;

    // Use this for initialization
    void Start()
    {
        if (bg)
        {
            // Stretches the background to the screen width while keeping its y position and
            // height.
            gameObject.guiTexture.pixelInset = new Rect(
               0,
                gameObject.guiTexture.pixelInset.y,
                Screen.width,
                gameObject.guiTexture.pixelInset.height);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
