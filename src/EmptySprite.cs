/*
 * Loads the default procedural-image sprite from Resources once, caches it, and reports whether a
 * given sprite is that same instance.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;

public static class EmptySprite
{
	private static Sprite instance;

	public static Sprite Get ()
	{
		if (instance == null) {
			instance = Resources.Load<Sprite> ("procedural_ui_image_default_sprite");
		}
		return instance;
	}

	public static bool IsEmptySprite (Sprite s)
	{
		if (Get () == s) {
			return true;
		}
		return false;
	}
}
