/*
 * Starts the VideoPlayer on this object as soon as it wakes and loads the main menu once playback
 * reaches its loop point.
 */
using Mole.Management;
using UnityEngine;
using UnityEngine.Video;

namespace Mole.UI {
  public class LoadSceneAfterVideo : MonoBehaviour {
    VideoPlayer _video;

    private void Awake() {
      _video = GetComponent<VideoPlayer>();
      _video.Play();
      _video.loopPointReached += CheckOver;
    }

    void CheckOver(VideoPlayer vp) {
      SceneManagement.Instance.LoadMainMenu();
    }
  }
}
