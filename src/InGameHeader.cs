using UnityEngine;

public class InGameHeader : MonoBehaviour
{
    public GUIText FPSLabel;

    public float updateInterval = 0.5f;
    private float accum;                        // FPS accumulated over the interval
    private int frames;                         // Frames drawn over the interval
    private float timeleft;                     // Left time for current interval
    private string format;

    void Awake()
    {
    }

    void Start()
    {
        format = string.Empty;
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Each frame adds its instantaneous FPS scaled by timeScale, so a paused game (no frame
        // time) adds 0.
        accum += Time.deltaTime > 0 ? Time.timeScale / Time.deltaTime : 0f;
        ++frames;

        if (timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)
            float fps = (accum / frames);
            format = System.String.Format("{0:F2} FPS", fps);

            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;

            FPSLabel.text = format;
        }
    }
}
