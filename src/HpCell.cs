/*
 * Colours one cell of the life bar: UpdateHpCellColor compares the static Player.lives with
 * thresholds and shows the matching texture taken from the parent HpBar.
 */
using UnityEngine;

public class HpCell : MonoBehaviour
{
    public int[] thresholds;

    private Texture[] textures;

    void Awake()
    {
        // Needs a parent object; textures stays null if that parent has no HpBar.
        HpBar bar = transform.parent.gameObject.GetComponent<HpBar>();
        if (bar)
        {
            textures = bar.GetTexture();
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void UpdateHpCellColor()
    {
        bool findFlag = false;

        int lives = Player.lives;
        if (thresholds.Length == textures.Length)
        {
            // The first threshold at or below lives wins, checked in array order; e.g. {8, 4, 1}
            // with 5 lives picks textures[1], while 0 lives matches none and falls through to the
            // last texture. Thresholds of 0 or less never match.
            for (int i = 0; i < thresholds.Length; i++)
            {
                if (lives >= thresholds[i] && thresholds[i] > 0)
                {
                    findFlag = true;
                    guiTexture.texture = textures[i];
                    break;
                }
            }
        }

        if (!findFlag && textures.Length >= thresholds.Length)
        {
            guiTexture.texture = textures[thresholds.Length - 1];
        }
    }
}
