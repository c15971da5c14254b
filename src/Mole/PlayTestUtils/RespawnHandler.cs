/*
 * Turns a player-killed event into a respawn event for the killed player, raised either at once or
 * after a configured number of seconds through a coroutine.
 */
using System.Collections;
using UnityAtoms.BaseAtoms;
using UnityEngine;

namespace Mole.PlayTestUtils {
  public class RespawnHandler : MonoBehaviour {
    [SerializeField] uint _delayInSeconds;

    [SerializeField] IntPairEventReference _playerKilledBy;
    [SerializeField] IntEventReference _respawnPlayerEvent;

    private void OnEnable() {
      _playerKilledBy?.Event?.Register(Respawn);
    }

    private void OnDisable() {
      _playerKilledBy?.Event?.Unregister(Respawn);
    }

    /// <summary>
    /// Only Item1 of the pair is passed on as the player to respawn; a delay of zero raises the
    /// event in this call and starts no coroutine.
    /// </summary>
    void Respawn(IntPair playerKilledBy) {
      if (_delayInSeconds == 0) {
        _respawnPlayerEvent?.Event?.Raise(playerKilledBy.Item1);
      } else {
        StartCoroutine(DelayedRespawn(playerKilledBy));
      }
    }

    IEnumerator DelayedRespawn(IntPair playerKilledBy) {
      yield return new WaitForSeconds(_delayInSeconds);
      _respawnPlayerEvent?.Event?.Raise(playerKilledBy.Item1);
    }
  }
}
