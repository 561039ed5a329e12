/*
 * Singleton confirmation pane that asks whether to equip a robot or another item and reports the
 * player's Yes or No through the static onBtnEvent. A caller opens it with popupEquipTips, whose
 * mode picks which of the two prompt labels shows. Update closes it again once StartFactory leaves
 * the robot-choosing sub-states. The Yes and No child buttons feed OnButtonClick, which raises the
 * event and then hides the pane, and hiding resets the mode to NONE.
 */
using UnityEngine;

public class EquipPane : CustomLabel
{
    public enum Mode
    {
        NONE = 0,
        EQUIP_ROBOT,
        EQUIP_OTHER
    }

    public delegate void OnYesBtn(string param);
    /// <summary>
    /// Static, so subscribers stay attached across pane instances until they remove themselves.
    /// </summary>
    public static event OnYesBtn onBtnEvent;

    private Mode mode = Mode.NONE;

    // === Singleton instance ===
    private static EquipPane _instance;
    /// <summary>
    /// A second instance destroys its own GameObject and returns before registering, leaving the
    /// first in place.
    /// </summary>
    void Awake()
    {
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
    }

    void OnDestroy()
    {
        // Only the registered instance clears the slot, so a destroyed duplicate cannot null out
        // the live one.
        if (_instance == this)
        {
            _instance = null;
        }
    }

    public static EquipPane Instance
    {
        get { return _instance; }
    }
    // === Singleton instance ===

    private StartFactory factoryScript;
    private GUITexture[] guiLabel;
    private GUITexture equipRobotLabel;
    private GUITexture equipOtherLabel;
    private GUITextureButton quitYesButton = null;
    private GUITextureButton quitNoButton = null;
    private bool display;

    // Use this for initialization
    void Start()
    {

        GameObject factory = GameObject.Find("StartFactory");
        factoryScript = factory.GetComponent("StartFactory") as StartFactory;

        // Collects every GUITexture in this hierarchy, the two prompt labels included, so
        // setDisplay can toggle the whole pane at once.
        guiLabel = GetComponentsInChildren<GUITexture>();

        equipRobotLabel = transform.Find("EquipRobotLabel").gameObject.GetComponent<GUITexture>();
        equipOtherLabel = transform.Find("EquipOtherLabel").gameObject.GetComponent<GUITexture>();

        quitYesButton = transform.Find("QuitYesButton").gameObject.GetComponent<GUITextureButton>();
        quitNoButton = transform.Find("QuitNoButton").gameObject.GetComponent<GUITextureButton>();
        quitYesButton.buttonEventHandler += OnButtonClick;
        quitNoButton.buttonEventHandler += OnButtonClick;

        // 默认为无
        setDisplay(false);
    }

    // Update is called once per frame
    void Update()
    {
        if (display)
        {
            // The pane auto-hides once the factory leaves ChooseRobot or its sub-state falls to
            // Undefined (the robot overview).
            if (factoryScript.GetFactoryState() != StartFactory.FactoryState.ChooseRobot || 
                factoryScript.GetChooseRobotState() == StartFactory.ChooseRobotState.Undefined)
            {
                setDisplay(false);
            }
        }
    }

    void OnButtonClick(string buttonName)
    {
        // Any name other than "Yes" or "No" is ignored and leaves the pane open.
        if (buttonName == "Yes")
        {
            if (onBtnEvent != null)
            {
                // The event fires before the pane hides, so a subscriber still sees IsDisplay
                // true.
                onBtnEvent("Yes");
            }
            setDisplay(false);
        }
        else if (buttonName == "No")
        {
            if (onBtnEvent != null)
            {
                onBtnEvent("No");
            }
            setDisplay(false);
        }
    }

    public void popupEquipTips(Mode mode)
    {
        // mode must be stored before setDisplay, which reads it to choose the label; e.g.
        // EQUIP_OTHER shows only equipOtherLabel.
        this.mode = mode;
        setDisplay(true);
    }

    private void setDisplay(bool display)
    {
        foreach (GUITexture curLabel in guiLabel)
        {
            curLabel.enabled = display;
        } 
        quitYesButton.gameObject.active = display;
        quitNoButton.gameObject.active = display;

        // The loop above has just enabled both prompt labels along with the rest of the pane;
        // these lines switch off the one not matching mode, so with NONE neither shows.
        equipRobotLabel.enabled = display && mode == Mode.EQUIP_ROBOT;
        equipOtherLabel.enabled = display && mode == Mode.EQUIP_OTHER;
        this.display = display;
        if (!display)
        {
            // The next popup therefore has to pass its mode again.
            mode = Mode.NONE;
        }
        
    }

    public bool IsDisplay
    {
        get
        {
            return display;
        }
    }
}
