/*
 * Shows a price label whose texture is chosen from a price string, and can be shown or hidden on
 * request.
 */
using UnityEngine;

public class USDLabel : MonoBehaviour
{
    public Texture[] textureArray;
    private GUITexture gui = null;

    void Start()
    {
        gui = GetComponent<GUITexture>();

    }

    public void setLabel(string money)
    {
        // Matches exact strings only: "0.99" picks textureArray[0] and "1.99" picks
        // textureArray[1]; any other string, or an array too short, keeps the current texture.
        if(money == "0.99" && textureArray.Length>0)
        {
            gui.texture = textureArray[0];
        }
        else if(money == "1.99" && textureArray.Length>1)
        {
            gui.texture = textureArray[1];
        }
    }

    public void setEnable(bool enable)
    {
        gui.enabled = enable;
    }
}
