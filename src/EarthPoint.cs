/*
 * Marks the chosen map's spot on the earth picture, visible only while the factory is on the map
 * choice screen.
 */
using UnityEngine;

public class EarthPoint : MonoBehaviour
{
	// One spot (pixels) per map, in StartFactory.ChooseMapType order.
	public Vector2[] positions;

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

	public void SetPos(StartFactory.ChooseMapType mapType)
	{
		Rect inset = guiTexture.pixelInset;
		Vector2 pos = positions[(int) mapType];
		// Only the inset's corner moves, and its width and height are kept, so the marker keeps
		// its size.
		guiTexture.pixelInset = new Rect(pos.x, pos.y, inset.width, inset.height);
	}
}
