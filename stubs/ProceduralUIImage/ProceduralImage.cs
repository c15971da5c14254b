// Stand-in for Procedural UI Image (a store asset, not served by any registry).
namespace UnityEngine.UI.ProceduralImage
{
    public class ProceduralImage : Image
    {
    }
}
