using UnityEngine;

public class AchievementCost : MonoBehaviour
{
	public GUITexture icon;
	public GUITexture desc;

	// Shows the achievement that gives the browsed item.
	public void UpdateAch(Texture iconTexture, Texture descTexture)
	{
		icon.texture = iconTexture;
		desc.texture = descTexture;
		icon.enabled = true;
		desc.enabled = true;
	}

	public void DisableIcon()
	{
		icon.enabled = false;
		desc.enabled = false;
	}
}
