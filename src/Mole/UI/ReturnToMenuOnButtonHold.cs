/*
 * Returns to the main menu when any playing player holds the configured action for the hold time.
 * Update starts one timing coroutine per player on button-down and stops it on button-up, and the
 * dictionary keyed by player tracks which coroutine belongs to whom.
 */
using Mole.Management;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mole.UI {
  public class ReturnToMenuOnButtonHold : MonoBehaviour {
    [SerializeField] float _timeToHold = 2;
    [ActionIdProperty(typeof(RewiredConsts.Action))]
    [SerializeField] int _action;

    Dictionary<Player, Coroutine> _coroutines = new Dictionary<Player, Coroutine>();

    private void Update() {
      IEnumerable<Player> activePlayers = ReInput.players.Players.Where(player => player.isPlaying);

      foreach (Player player in activePlayers) {
        if (player.GetButtonDown(_action)) {
          _coroutines.Add(player, StartCoroutine(Holding()));
        } else if (player.GetButtonUp(_action) && _coroutines.TryGetValue(player, out Coroutine coroutine)) {
          StopCoroutine(coroutine);
          _coroutines.Remove(player);
        }
      }
    }

    IEnumerator Holding() {
      float time = 0;

      // Time grows by the frame delta once per frame, so with the default 2 seconds at 60 frames
      // per second the loop runs about 120 frames.
      while (time < _timeToHold) {
        time += Time.deltaTime;
        yield return new WaitForEndOfFrame();
      }

      SceneManagement.Instance.LoadMainMenu();
    }
  }
}
