/*
 * Displays an icon texture and a description texture, then destroys its own GameObject once
 * TimeToDisplay seconds have passed since Start.
 */
using UnityEngine;

public class DisplayBoard : MonoBehaviour
{
    public float TimeToDisplay;
    public GUITexture icon;
    public GUITexture desc;

    private float startTime;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        startTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        // Uses scaled game time: with TimeToDisplay 3 and a start at 10, the board goes on the
        // first frame after 13, and Time.time does not advance while timeScale is 0.
        if (startTime + TimeToDisplay < Time.time)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Either GUITexture reference may be unassigned; that texture is then skipped.
    /// </summary>
    public void SetAchItem(Texture iconTexture, Texture descTexture)
    {
        if (icon)
        {
            icon.texture = iconTexture;
        }
        if (desc)
        {
            desc.texture = descTexture;
        }
    }
}
