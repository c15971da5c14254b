/*
 * Selects the assigned object in the current EventSystem whenever the application regains focus;
 * losing focus changes nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Mole.UI {
  public class SetSelectedOnFocusGained : MonoBehaviour {
    [SerializeField] GameObject _select;

    void OnApplicationFocus(bool focus) {
      if (focus) {
        EventSystem.current.SetSelectedGameObject(_select);
      }
    }
  }
}
