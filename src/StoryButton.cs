/*
 * Full-screen story viewer shown while StartFactory is in the Story state: each tap or click moves
 * to the next page in the inherited textures array. The last page, the StorySkip button or Escape
 * sends the factory to Open. When the config turns the story off, Start removes this viewer and
 * the skip button. Outside the Story state both are hidden but kept.
 */
using UnityEngine;

public class StoryButton : CustomButtonTextures
{
	private GUITexture gui = null;
	private StartFactory factoryScript = null;
	private bool touchBegan = false;
    private int textureIndex = 0;
    private GUITextureButton storySkip;

	// Use this for initialization
	void Start()
	{
        // Looked up before the config check, so that DestroyObject can remove the skip button on
        // either path.
        storySkip = GameObject.Find("StorySkip").GetComponent<GUITextureButton>();

        if (!GameConfig.IS_ENABLE_STORY)
        {
            DestroyObject();
            return;
        }
        GameObject factory = GameObject.Find("StartFactory");
        factoryScript = factory.GetComponent("StartFactory") as StartFactory;
		gui = GetComponent<GUITexture>();
        // Stretches the page over the whole screen.
        gui.pixelInset = new Rect(0, 0, Screen.width, Screen.height); 
        // The skip button reports through onButton, which reacts only to the name "skip".
        storySkip.buttonEventHandler += this.onButton;
        touchBegan = false;
	}

	// Update is called once per frame
	void Update()
	{
		if (factoryScript == null)
		{
			return;		// removed in Start; the destroy takes effect at the end of the frame
		}
		if (factoryScript.GetFactoryState() == StartFactory.FactoryState.Story)
		{
            // Each frame in the Story state re-enables this page and the skip button; the else
            // branch hides them and drops any half-made tap.
            ButtonEnabled(true);

			int touchCount = Input.touchCount;
			if (touchCount > 0)
			{
				for (int i = 0; i < touchCount; i++)
				{
					Touch curTouch = Input.GetTouch (i);
					if (gui.HitTest (curTouch.position, Camera.main))
					{
						switch (curTouch.phase)
						{
						case TouchPhase.Began:
							touchBegan = true;
							break;
						case TouchPhase.Moved:
						case TouchPhase.Stationary:
							break;
						case TouchPhase.Ended:
							// A page turn needs both Began and Ended on the viewer; only the first
							// touch over it counts in each frame.
							if (touchBegan)
							{
								PerformAction();
							}
							touchBegan = false;
							break;
						default:
							touchBegan = false;
							break;
						}
						break;
					}
				}
			}
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape is checked only in frames with no touch, and it changes the state without
                // destroying the viewer, which then stays hidden through the else branch.
                factoryScript.SetFactoryState(StartFactory.FactoryState.Open);
            }
		}
		else
		{
            ButtonEnabled(false);
			touchBegan = false;
		}
	}

    void OnMouseDown()
    {
        PerformAction();
    }

    void PerformAction()
    {
        if (factoryScript.GetFactoryState() == StartFactory.FactoryState.Story)
        {
            PlaySound();
            // With three textures, taps move textureIndex from 0 to 1 to 2; the next tap sees 2 +
            // 1 == 3 and closes the story instead of indexing past the end.
            if ((textureIndex + 1) == this.textures.Length)
            {
                DestroyObject();
                // Destroy takes effect at the end of the frame, so this state change still runs.
                factoryScript.SetFactoryState(StartFactory.FactoryState.Open);
            }
            else
            {
                ++textureIndex;
                gui.texture = this.textures[textureIndex];
            }
        }
    }

    public void ButtonEnabled(bool enabled)
    {
        // Writes only when the value changes.
        if (guiTexture.enabled != enabled)
        {
            guiTexture.enabled = enabled;
        }
        storySkip.ButtonEnabled(enabled);
    }

    public void DestroyObject()
    {
        Destroy(storySkip.gameObject);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// Both hover handlers are left empty, so hovering has no effect on this viewer.
    /// </summary>
    public override void OnMouseOver()
    {
    }

    public override void OnMouseExit()
    {
    }

    public void onButton(string eventSourceName)
    {
        // Ignored outside the Story state, so a late skip event cannot reset the factory state.
        if (eventSourceName == "skip" && factoryScript.GetFactoryState() == StartFactory.FactoryState.Story)
        {
            DestroyObject();
            factoryScript.SetFactoryState(StartFactory.FactoryState.Open);
        }
    }
}
