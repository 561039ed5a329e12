/*
 * Swaps the texture between textures[0] when released and textures[1] when pressed; with fewer
 * than two entries, or a null slot, the current texture stays.
 */
using UnityEngine;

public class FirePane : MonoBehaviour
{
    public Texture[] textures;

    public void Pressed(bool pressed)
    {
        if (pressed)
        {
            if (textures.Length >= 2 && textures[1] != null)
            {
                guiTexture.texture = textures[1];
            }
        }
        else
        {
            if (textures.Length >= 2 && textures[0] != null)
            {
                guiTexture.texture = textures[0];
            }
        }
    }
}
