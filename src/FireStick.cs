/*
 * Touch and mouse control that mirrors its pressed state onto a FirePane on the pane object. Each
 * frame it scans the touches, reacts to the first one over its GUITexture, and calls both the base
 * Touched and its own Pressed. Mouse hover and exit do the same through the overridden handlers.
 * Unlike GUITextureButton, it raises no click event.
 */
using UnityEngine;

public class FireStick : CustomButtonTextures
{
    public GameObject pane;

    private GUITexture gui = null;
    private bool touchBegan = false;

    // Use this for initialization
    void Start()
    {
        gui = GetComponent<GUITexture>();
        touchBegan = false;
    }

    // Update is called once per frame
    void Update()
    {
        int touchCount = Input.touchCount;
        // All touches are scanned, not just a single one, so the stick still responds while
        // another finger is elsewhere on screen.
        for (int i = 0; i < touchCount; i++)
        {
            Touch curTouch = Input.GetTouch(i);
            if (gui.HitTest(curTouch.position, Camera.main))
            {
                switch (curTouch.phase)
                {
                    case TouchPhase.Began:
                        touchBegan = true;
                        Touched(true);
                        Pressed(true);
                        break;
                    // Began, Moved and Stationary all count as held, so a finger sliding onto the
                    // stick presses it without a fresh Began.
                    case TouchPhase.Moved:
                    case TouchPhase.Stationary:
                        Touched(true);
                        Pressed(true);
                        break;
                    case TouchPhase.Ended:
                        if (touchBegan)
                        {
                        }
                        touchBegan = false;
                        Touched(false);
                        Pressed(false);
                        break;
                    // Canceled, the remaining touch phase, releases the stick just as Ended does.
                    default:
                        touchBegan = false;
                        Touched(false);
                        Pressed(false);
                        break;
                }
                // Only the first touch over the stick is handled in each frame.
                break;
            }
        }
    }

    public override void OnMouseOver()
    {
        base.OnMouseOver();
        Pressed(true);
    }

    public override void OnMouseExit()
    {
        base.OnMouseExit();
        Pressed(false);
    }

    void Pressed(bool pressed)
    {
        // Looks up the FirePane on every call; if the pane object has none, the press is not
        // shown.
        FirePane curPane = pane.GetComponent("FirePane") as FirePane;
        if (curPane)
        {
            curPane.Pressed(pressed);
        }
    }
}
