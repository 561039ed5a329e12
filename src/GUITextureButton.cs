/*
 * Clickable GUITexture that raises buttonEventHandler with its eventSourceName when tapped or
 * clicked, playing its AudioSource clip first if one is set; listeners tell buttons apart by that
 * string.
 */
using UnityEngine;

public class GUITextureButton : CustomButtonTextures
{
    public string eventSourceName;

	private GUITexture gui = null;
	private bool touchBegan = false;

    // Add all your subscribers here.
    public delegate void ButtonEventHandler(string eventSourceName);
    public event ButtonEventHandler buttonEventHandler ; // Called when a button is clicked.

	// Use this for initialization
	void Start()
	{
		touchBegan = false;
		gui = GetComponent<GUITexture>();
	}

	// Update is called once per frame
	void Update()
	{
		int touchCount = Input.touchCount;
		// Touch is read only while exactly one finger is down, so a multi-finger gesture never
		// clicks.
		if (touchCount == 1)
		{
			for (int i = 0; i < touchCount; i++) 
			{
				Touch curTouch = Input.GetTouch (i);
				if (gui.HitTest(curTouch.position, Camera.main))
				{
					switch (curTouch.phase)
					{
					case TouchPhase.Began:
						touchBegan = true;
                        Touched(true);
						break;
					case TouchPhase.Moved:
					case TouchPhase.Stationary:
                        Touched(true);
						break;
					// A click needs both Began and Ended on this button; a touch that begins
					// elsewhere and ends here only clears the highlight.
					case TouchPhase.Ended:
						if (touchBegan)
						{
                            PerformAction();
						}
						touchBegan = false;
                        Touched(false);
						break;
					default:
						touchBegan = false;
                        Touched(false);
						break;
					}
					break;
				}
                // Reached only when the touch is not over this button, because the hit case breaks
                // out of the loop first; the highlight is cleared.
                Touched(false);
            }
		}
	}

	void OnMouseDown()
	{
        PerformAction();
	}

    void PerformAction()
    {
        if (this.audio && (this.audio.clip != null))
        {
            this.audio.Play();
        }
        // Execute all the functions in the button event handler
        if(buttonEventHandler != null)
            buttonEventHandler(eventSourceName);
    }
}
