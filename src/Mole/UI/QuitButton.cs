/*
 * Quits the application when this object's Button is clicked, adding the listener on enable and
 * removing it on disable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Mole.UI {
  [RequireComponent(typeof(Button))]
  public class QuitButton : MonoBehaviour {
    Button _button;

    private void Awake() {
      _button = GetComponent<Button>();
    }

    private void OnEnable() {
      _button.onClick.AddListener(Quit);
    }

    private void OnDisable() {
      _button.onClick.RemoveListener(Quit);
    }

    void Quit() {
      Application.Quit();
    }
  }
}
