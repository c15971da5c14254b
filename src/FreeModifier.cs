/*
 * Procedural image modifier that returns four separately set corner radii unchanged, whatever the
 * image size.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;


[ModifierID("Free")]
public class FreeModifier : ProceduralImageModifier
{

	[SerializeField] private Vector4 radius;

	public Vector4 Radius {
		get { return radius; }
		set {
			radius = value;
			_Graphic.SetVerticesDirty ();
		}
	}

	public override Vector4 CalculateRadius (Rect imageRect)
	{
		return radius;
	}

	protected void OnValidate ()
	{
		// Validation clamps each radius to zero or more. Values set through the Radius setter are
		// not clamped.
		radius.x = Mathf.Max (0, radius.x);
		radius.y = Mathf.Max (0, radius.y);
		radius.z = Mathf.Max (0, radius.z);
		radius.w = Mathf.Max (0, radius.w);
	}
}
