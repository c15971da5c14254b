// Stand-in for UnitySceneReference (a store asset, not served by any registry): a scene by its path.
namespace UnitySceneReference
{
    [System.Serializable]
    public class SceneReference
    {
        public string ScenePath { get; set; }
    }
}
