/*
 * Swaps a GUI button between its idle and touched textures as the pointer enters and leaves, and
 * can hide it or play its clip.
 */
using UnityEngine;

public class CustomButtonTextures : MonoBehaviour
{
	// 0 is the idle look, 1 the touched look.
	public Texture[] textures;

	public void ButtonEnabled(bool enabled)
	{
		guiTexture.enabled = enabled;
	}

	public void Touched(bool touched)
	{
		int index = touched ? 1 : 0;
		// An index past the array or an empty entry leaves the current texture in place.
		if (textures != null && index < textures.Length && textures[index] != null)
			guiTexture.texture = textures[index];
	}

	public void PlaySound()
	{
		if (audio && audio.clip != null)
			audio.Play();
	}

	public virtual void OnMouseOver()
	{
		Touched(true);
	}

	public virtual void OnMouseExit()
	{
		Touched(false);
	}
}
