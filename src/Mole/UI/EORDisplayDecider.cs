/*
 * Chooses which end-of-round view to show: a match-over event shows the win view and a round-over
 * event shows the score view. Both views are hidden in Awake, and the win view takes precedence,
 * so a round-over that arrives while the win view is showing leaves it alone.
 */
using UnityAtoms.BaseAtoms;
using UnityEngine;

namespace Mole.UI {
  public class EORDisplayDecider : MonoBehaviour {
    [SerializeField] GameObject _winView, _scoreView;
    [SerializeField] IntEventReference _matchOver;
    [SerializeField] VoidBaseEventReference _roundOver;

    private void Awake() {
      if (_winView == null) {
        Debug.LogError("Missing the WinView gameobject reference!");
      }
      if (_scoreView == null) {
        Debug.LogError("Missing the ScoreView gameobject reference!");
      }
      if (_matchOver == null) {
        Debug.LogError("Missing the Match Over IntEvent reference!");
      }
      if (_roundOver == null) {
        Debug.LogError("Missing the RoundOver Void event reference!");
      }

      _winView.SetActive(false);
      _scoreView.SetActive(false);
    }

    private void OnEnable() {
      _matchOver.Event?.Register(EnableWinView);
      _roundOver.Event?.Register(EnableScoreView);
    }

    private void OnDisable() {
      _matchOver.Event?.Unregister(EnableWinView);
      _roundOver.Event?.Unregister(EnableScoreView);
    }

    void EnableWinView() {
      // Hiding the score view first keeps both views from being visible together when the match
      // ends right after a round.
      if (_scoreView.activeInHierarchy) {
        _scoreView.SetActive(false);
      }
      _winView.SetActive(true);
    }

    void EnableScoreView() {
      if (_winView.activeInHierarchy) {
        return;
      }
      _scoreView.SetActive(true);
    }
  }
}
