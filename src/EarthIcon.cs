/*
 * Shows the chosen map's earth picture only on the map choice screen, polling the factory state
 * each frame.
 */
using UnityEngine;

public class EarthIcon : MonoBehaviour
{
	// One texture per map, in StartFactory.ChooseMapType order.
	public Texture[] textures;

	private StartFactory factoryScript;

	void Start()
	{
		GameObject factory = GameObject.Find("StartFactory");
		factoryScript = factory.GetComponent("StartFactory") as StartFactory;
	}

	void Update()
	{
		guiTexture.enabled = factoryScript.GetFactoryState() == StartFactory.FactoryState.ChooseMap;
	}

	public void SetEarthTexture(StartFactory.ChooseMapType mapType)
	{
		// The map type's number is the index, so textures needs an entry for every map type.
		guiTexture.texture = textures[(int) mapType];
	}
}
