/*
 * Shows its GUITexture only while StartFactory is in the Open state and hides it in every other
 * state; Start finds the factory by object name.
 */
using UnityEngine;

public class logoChineseName : MonoBehaviour
{
	private StartFactory factoryScript = null;
    private GUITexture gui = null;

	// Use this for initialization
	void Start()
	{
        GameObject factory = GameObject.Find("StartFactory");
        factoryScript = factory.GetComponent("StartFactory") as StartFactory;
        gui = GetComponent<GUITexture>();
    }

	// Update is called once per frame
	void Update()
	{
		if (factoryScript.GetFactoryState() == StartFactory.FactoryState.Open)
		{
            // Assigns only when the value changes, so frames without a state change write nothing.
            if (!gui.enabled)
            {
                gui.enabled = true;
            }
		}
		else
		{
            if (gui.enabled)
            {
                gui.enabled = false;
            }
		}
	}
}
