/*
 * Abstract base for components, at most one per object, that derive a Vector4 radius from an image
 * rect and fetch this object's Graphic lazily, caching it once found.
 */
namespace UnityEngine.UI.ProceduralImage
{
    [DisallowMultipleComponent]
    public abstract class ProceduralImageModifier : MonoBehaviour
    {
        protected Graphic graphic;
        protected Graphic _Graphic { get { if (graphic == null) graphic = GetComponent<Graphic>(); return graphic; } }
        public abstract Vector4 CalculateRadius(Rect imageRect);
    }
}
