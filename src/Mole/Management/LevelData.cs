/*
 * Asset that pairs a level's scene with the preview image used as its loading-screen background.
 */
using UnityEngine;
using UnitySceneReference;

namespace Mole.Management
{
  [CreateAssetMenu(fileName = "LevelData", menuName = "ProjectMole/LevelData")]
  public class LevelData : ScriptableObject
  {
    public Sprite previewImage;
    public SceneReference scene;
  }
}
