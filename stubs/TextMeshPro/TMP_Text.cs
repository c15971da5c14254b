// Stand-in for TextMeshPro (a Unity package, not served by any registry): a graphic that keeps its text.
namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text;
    }
}
