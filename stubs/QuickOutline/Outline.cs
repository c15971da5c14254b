// Stand-in for Quick Outline (a store asset, not served by any registry): nothing is drawn; it keeps
// its colour.
using UnityEngine;

public class Outline : MonoBehaviour
{
    public Color OutlineColor = Color.white;
}
