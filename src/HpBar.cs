/*
 * Holds the texture set that each child HpCell copies in its Awake, one texture per threshold.
 */
using UnityEngine;

public class HpBar : MonoBehaviour
{
    public Texture[] textures;

    public Texture[] GetTexture()
    {
        return textures;
    }
}
