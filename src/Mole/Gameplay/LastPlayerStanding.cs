/*
 * Counts the players that are playing at startup, lowers that count on each player-killed event,
 * and ends the round when one player is left. At that point it moves the survivor far off, removes
 * it from the camera target group and raises the round-over event. The count is set only in Awake,
 * so players who start playing later are not included.
 */
using System.Linq;
using Cinemachine;
using Mole.Controller;
using Rewired;
using UnityAtoms.BaseAtoms;
using UnityEngine;

namespace Mole.Gameplay
{
  public class LastPlayerStanding : MonoBehaviour
  {
    [SerializeField]
    private IntPairEventReference _playerKilledBy;

    [SerializeField]
    private VoidBaseEventReference _roundOver;

    private int _currentPlayerCount;

    private void Awake()
    {
      if (_playerKilledBy == null)
      {
        Debug.LogError("Missing the Player Killed By Intpair Event reference!");
      }

      if (_roundOver == null)
      {
        Debug.LogError("Missing the Round Over Void Event reference!");
      }

      // Only Rewired players with isPlaying set are counted; with three such players, the second
      // kill leaves a count of 1 and ends the round.
      _currentPlayerCount = ReInput.players.Players.Where(p => p.isPlaying).Count();
    }

    private void OnEnable()
    {
      _playerKilledBy.Event?.Register(ReduceCurrentPlayerCount);
    }

    private void OnDisable()
    {
      _playerKilledBy.Event?.Unregister(ReduceCurrentPlayerCount);
    }

    private void ReduceCurrentPlayerCount()
    {
      _currentPlayerCount--;

      if (_currentPlayerCount == 1)
      {
        // Keeps characters whose IsDead is false; when exactly one is alive, index 0 is the
        // survivor.
        var ccs = FindObjectsOfType<Controller.KinematicCharacterController>().Where(kcc => !kcc.IsDead).ToList();
        // Places the survivor at (10000, 10000, 10000), far from the arena.
        ccs[0].Motor.SetPosition(Vector3.one * 10000, true);
        ccs[0].GetComponentInChildren<ForceReceiver>().AddForce(Vector3.zero);

        var targetGroup = FindObjectOfType<CinemachineTargetGroup>();

        if (targetGroup)
        {
          targetGroup.RemoveMember(ccs[0].transform);
        }

        _roundOver.Event?.Raise();
      }
    }
  }
}
