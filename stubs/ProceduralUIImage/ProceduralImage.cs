// Stand-in for Procedural UI Image's image (a store asset, not served by any registry). Nothing is
// drawn: whenever its vertices are marked dirty it takes the corner radii from the modifier on its
// GameObject into a ProceduralImageInfo, and with no sprite of its own it uses EmptySprite.
namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image
    {
        [SerializeField] private float borderWidth;
        [SerializeField] private float falloffDistance = 1;

        public ProceduralImageInfo Info { get; private set; }

        private void OnEnable() => SetVerticesDirty();

        public override void SetVerticesDirty()
        {
            if (sprite == null) sprite = EmptySprite.Get();
            var rect = rectTransform.rect;
            var modifier = GetComponent<ProceduralImageModifier>();
            Info = new ProceduralImageInfo(rect.width, rect.height, falloffDistance, 1, modifier ? modifier.CalculateRadius(rect) : default, borderWidth);
        }
    }
}
