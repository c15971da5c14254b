/*
 * Makes the assigned object the EventSystem's selection each time this component is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Mole.UI {
  public class SetFirstSelectedOnEnable : MonoBehaviour {
    [SerializeField] GameObject _selected;
    private void OnEnable() {
      EventSystem.current.SetSelectedGameObject(_selected);
    }
  }
}
