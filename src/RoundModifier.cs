/*
 * Procedural image modifier that rounds every corner by half the shorter side, so a 200×80 rect
 * gets radius 40.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;


[ModifierID("Round")]
public class RoundModifier : ProceduralImageModifier
{

	public override Vector4 CalculateRadius (Rect imageRect)
	{
		float halfRadius = Mathf.Min (imageRect.width, imageRect.height) * 0.5f;
		return new Vector4 (halfRadius, halfRadius, halfRadius, halfRadius);
	}
}
