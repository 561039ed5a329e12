/*
 * Shows an end-of-stage banner for two seconds when StartStage reaches GameFinished or GameOver,
 * with the lose texture for GameOver and the win texture otherwise. Start finds the stage
 * controller and the banner parts by name and widens the background to the screen. Update then
 * steps through the showing and hiding using display, displayTime and the one-shot displayed
 * latch.
 */
using UnityEngine;

public class GameOverPane : CustomLabel
{
    private GUITexture[] guiLabel;
    public Texture2D win;
    public Texture2D lose;
    private GUITexture bg;
    private GUITexture label;
    private StartStage stageScript;
    private bool display = false;
    private float displayTime = 0.0f;
    private bool displayed = false;

    // Use this for initialization
    void Start()
    {

        GameObject stage = GameObject.Find("StartStage");
        stageScript = stage.GetComponent("StartStage") as StartStage;
        guiLabel = GetComponentsInChildren<GUITexture>();

        label = transform.Find("GameOverLabel").gameObject.GetComponent<GUITexture>();

        bg = transform.Find("GameOverBg").gameObject.GetComponent<GUITexture>();
        if (bg != null)
        {
            // Keeps the background's vertical position and height but spans it across the full
            // screen width.
            bg.pixelInset = new Rect(
                0,
                 bg.pixelInset.y,
                 Screen.width,
                 bg.pixelInset.height);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // isFinished holds in either end state (GameFinished or GameOver). The displayed latch
        // means the banner shows only once per stage, even if the end state persists.
        bool isFinished = (!displayed &&
            (stageScript.GetStageState() == StartStage.StageState.GameFinished ||
             stageScript.GetStageState() == StartStage.StageState.GameOver));
        if (isFinished)
        {
            if (!display)
            {
                if (audio)
                {
                    audio.Play();
                }
                // Real time is used, so the two-second timer still runs when timeScale is 0.
                displayTime = Time.realtimeSinceStartup;
                if (stageScript.GetStageState() == StartStage.StageState.GameOver)
                {
                    label.texture = lose;
                }
                else
                {
                    label.texture = win;
                }
                setDisplay(true);
            }
            else
            {
                // E.g. a banner shown at 40.0 s real time is hidden on the first frame at or after
                // 42.0 s, and the latch keeps it hidden from then on.
                if ((Time.realtimeSinceStartup - displayTime) >= 2.0f)
                {
                    displayed = true;
                    setDisplay(false);
                }
            }
        }
        else
        {
            // Hides the banner early if the stage leaves the end states before the two seconds are
            // up; the latch is not set in that case, so the banner can show again later.
            if (display && !isFinished)
            {
                setDisplay(false);
            }
        }
    }

    /// <summary>
    /// Toggles every GUITexture in the pane together; the label's texture is chosen before this is
    /// called.
    /// </summary>
    private void setDisplay(bool display)
    {
        foreach (GUITexture curLabel in guiLabel)
        {
            curLabel.enabled = display;
        } 
        this.display = display;
    }
}
