/*
 * Procedural image modifier that rounds only the two corners along one chosen edge with a single
 * radius, leaving the other two corners square.
 */
using UnityEngine;
using UnityEngine.UI.ProceduralImage;


[ModifierID("Only One Edge")]
public class OnlyOneEdgeModifier : ProceduralImageModifier
{

	[SerializeField] private float radius;
	[SerializeField] private ProceduralImageEdge side;

	public float Radius {
		get { return radius; }
		set {
			radius = value;
			_Graphic.SetVerticesDirty ();
		}
	}

	public ProceduralImageEdge Side {
		get { return side; }
		set { side = value; }
	}

	public override Vector4 CalculateRadius (Rect imageRect)
	{
		// Corner slots follow the cases: Top uses x and y, Right uses y and z, Bottom uses z and
		// w, and Left uses w and x.
		switch (side) {
		case ProceduralImageEdge.Top:
			return new Vector4 (radius, radius, 0, 0);
		
		case ProceduralImageEdge.Right:
			return new Vector4 (0, radius, radius, 0);
		
		case ProceduralImageEdge.Bottom:
			return new Vector4 (0, 0, radius, radius);
		
		case ProceduralImageEdge.Left:
			return new Vector4 (radius, 0, 0, radius);
		
		default:
			// Reached only for values outside the four named edges, which gives all-square
			// corners.
			return new Vector4 (0, 0, 0, 0);
		
		}
	}

	public enum ProceduralImageEdge
	{
		Top,
		Bottom,
		Left,
		Right
	}
}
