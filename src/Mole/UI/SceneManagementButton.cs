/*
 * Calls the SceneManagement load method chosen in the inspector when this object's Button is
 * clicked, with the click listener attached only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Mole.Management;

namespace Mole.UI {
  [RequireComponent(typeof(Button))]
  public class SceneManagementButton : MonoBehaviour {

    /// <summary>
    /// NONE is -1 and is the default, so an unconfigured button matches no case in OnClick and does
    /// nothing; every other value maps to one SceneManagement call.
    /// </summary>
    enum Method { NONE = -1, LoadMainMenu, LoadRandomLevel, LoadLobby }
    [SerializeField] Method _methodToCall = Method.NONE;

    Button _button;

    private void Awake() {
      _button = GetComponent<Button>();
    }

    private void OnEnable() {
      _button.onClick.AddListener(OnClick);
    }

    private void OnDisable() {
      _button.onClick.RemoveListener(OnClick);
    }

    void OnClick() {
      switch (_methodToCall) {
        case Method.LoadMainMenu:
          SceneManagement.Instance.LoadMainMenu();
          break;
        case Method.LoadRandomLevel:
          SceneManagement.Instance.LoadRandomLevel();
          break;
        case Method.LoadLobby:
          SceneManagement.Instance.LoadLobby();
          break;
      }
    }
  }
}
