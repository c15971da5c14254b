/*
 * Procedural image modifier that applies one radius to all four corners. Setting Radius through
 * the property marks the graphic's vertices dirty so the shape is rebuilt.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;


[ModifierID("Uniform")]
public class UniformModifier : ProceduralImageModifier
{

	[SerializeField] private float radius;

	public float Radius {
		get { return radius; }
		set {
			radius = value;
			_Graphic.SetVerticesDirty ();
		}
	}

	public override Vector4 CalculateRadius (Rect imageRect)
	{
		return new Vector4 (radius, radius, radius, radius);
	}
}
