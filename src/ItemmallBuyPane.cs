/*
 * Singleton confirmation pane for the item mall: it asks the player to unlock a map stage or to
 * buy money or energy, and on Yes hands a purchase request to StartFactory. Callers open it
 * through unlockMapStage or buyMoneyOrEnergy, which set buyState and the label texture. Update
 * keeps it shown only while buyState is set and the factory is in a state that allows buying.
 * Hiding clears buyState, so each request is answered once and a closed pane stays closed until
 * the next call.
 */
using UnityEngine;

public class ItemmallBuyPane : CustomLabel
{
    public Texture2D[] labelList;
    public enum BuyState
    {
        NONE = 0,
        UNLOCK_MAP_STAGE = 1,
        BUY_MONEY = 2,
        BUY_ENERGY = 3
    }

    public AudioClip[] audioClip;

    // === Singleton instance ===
    private static ItemmallBuyPane _instance;
    /// <summary>
    /// A later copy destroys its own GameObject; the first instance stays registered.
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
        // Only the registered instance clears the slot.
        if (_instance == this)
            _instance = null;
    }

    public static ItemmallBuyPane Instance
    {
        get { return _instance; }
    }
    // === Singleton instance ===
    private StartFactory factoryScript = null;
    private IronSlaysMain mainScript = null;
    private GUITexture[] guiLabel = null;
    private GUITextureButton quitYesButton = null;
    private GUITextureButton quitNoButton = null;
    private GameObject achievementButton = null;
    private GameObject startButton = null;
    private GameObject exitButton = null;
    private GameObject logo = null;

    private GUITexture guiTextureLabel = null;
    private bool moneyNotEnough = false;
    private bool energyNotEnough = false;
    private bool display = false;

    private BuyState buyState = BuyState.NONE;

    // Use this for initialization
    void Start()
    {
        GameObject factory = GameObject.Find("StartFactory");
        factoryScript = factory.GetComponent("StartFactory") as StartFactory;
        mainScript = GameObject.Find("IronSlaysMain").GetComponent<IronSlaysMain>();

        // Collects every GUITexture in the pane, the Label and the buttons' textures included, so
        // setDisplay toggles them all together.
        guiLabel = GetComponentsInChildren<GUITexture>();

        guiTextureLabel = transform.Find("Label").gameObject.GetComponent<GUITexture>();

        quitYesButton = transform.Find("YesButton").gameObject.GetComponent<GUITextureButton>();
        quitNoButton = transform.Find("NoButton").gameObject.GetComponent<GUITextureButton>();
        quitYesButton.buttonEventHandler += OnButtonClick;
        quitNoButton.buttonEventHandler += OnButtonClick;

        // The pane starts hidden, with buyState NONE.
        setDisplay(false);
    }

    // Update is called once per frame
    void Update()
    {
        // The pane stays up only in ChooseRobot with a sub-state other than Undefined, or in ChooseMap.
        // Otherwise it hides, and hiding resets buyState, so a request made in another state is
        // dropped on the next frame.
        if (buyState != BuyState.NONE &&
            ((factoryScript.GetFactoryState() == StartFactory.FactoryState.ChooseRobot &&
              factoryScript.GetChooseRobotState() != StartFactory.ChooseRobotState.Undefined) ||
              factoryScript.GetFactoryState() == StartFactory.FactoryState.ChooseMap))
        {
            if (!display)
            {
                setDisplay(true);
            }
        }
        else
        {
            if (display)
            {
                setDisplay(false);
            }
        }
    }

    void OnButtonClick(string buttonName)
    {
        if (buttonName == "Yes")
        {
            // Yes plays audioClip[0] and No plays audioClip[1], so the array needs at least two
            // clips and the object needs an AudioSource.
            audio.clip = audioClip[0];
            audio.Play();
            if (buyState == BuyState.UNLOCK_MAP_STAGE)
            {
                // Unlocking sends no request from here; Yes only closes the pane.
                setDisplay(false);
            }
            else if (buyState == BuyState.BUY_MONEY)
            {
                // The product id is ItemMallManager.productPrefix followed by a literal product
                // name.
                factoryScript.requestPurchase(ItemMallManager.productPrefix + "money150000");
                setDisplay(false);
            }
            else if (buyState == BuyState.BUY_ENERGY)
            {
                ItemMallManager curManager = ItemMallManager.Instance();
                // Without an ItemMallManager instance, the energy request is not sent and the pane
                // stays open.
                if (curManager != null)
                {
                    factoryScript.requestPurchase(ItemMallManager.productPrefix + "enegy15");
                    setDisplay(false);
                }
            }
        }
        else if (buttonName == "No")
        {
            audio.clip = audioClip[1];
            audio.Play();
            setDisplay(false);
        }
    }

    public void unlockMapStage()
    {
        buyState = BuyState.UNLOCK_MAP_STAGE;
        // labelList[0] is the unlock prompt. setDisplay(true) shows it at once, but Update hides
        // it on the next frame unless the factory is in ChooseMap or a ChooseRobot sub-state other
        // than Undefined.
        guiTextureLabel.texture = labelList[0];
        setDisplay(true);
    }

    public void buyMoneyOrEnergy(bool moneyNotEnough, bool energyNotEnough)
    {
        this.moneyNotEnough = moneyNotEnough;
        this.energyNotEnough = energyNotEnough;

        // Money takes precedence: (true, true) and (true, false) give BUY_MONEY with labelList[2],
        // while (false, true) gives BUY_ENERGY with labelList[1].
        if (this.moneyNotEnough)
        {
            buyState = BuyState.BUY_MONEY;
            guiTextureLabel.texture = labelList[2];
            setDisplay(true);
        }
        else if (this.energyNotEnough)
        {
            // If neither flag is set, nothing changes, so a pane already open keeps its earlier
            // request.
            buyState = BuyState.BUY_ENERGY;
            guiTextureLabel.texture = labelList[1];
            setDisplay(true);
        }
    }

    private void setDisplay(bool display)
    {
        foreach (GUITexture curLabel in guiLabel)
        {
            curLabel.enabled = display;
        }
        // The buttons are toggled through their GameObjects, so while hidden they run no Update
        // and take no clicks.
        quitYesButton.gameObject.active = display;
        quitNoButton.gameObject.active = display;

        this.display = display;
        if (!this.display)
        {
            // Clearing buyState is what keeps Update from reopening the pane on the next frame.
            buyState = BuyState.NONE;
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
