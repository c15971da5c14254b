/*
 * Tracks per-player scores for one match, starting every Rewired player who is playing at
 * construction at zero. Scores are clamped to the range 0 to _pointsToWin. When a score reaches
 * the cap, the end-match event is raised with the winner's id.
 */
using System.Linq;
using System.Collections.Generic;
using Rewired;
using UnityAtoms.BaseAtoms;

namespace Mole.Management
{
  public class Match
  {
    public IReadOnlyDictionary<int, int> PlayerScores => _playerScores;

    private Dictionary<int, int> _playerScores;
    private int _pointsToWin;
    private IntEventReference _endMatch;

    public Match(int pointsToWin, IntEventReference endMatch)
    {
      _pointsToWin = pointsToWin;
      _endMatch = endMatch;

      _playerScores = new Dictionary<int, int>();
      foreach (var p in ReInput.players.Players.Where(p => p.isPlaying))
      {
        // Players who start playing after construction get no entry, so point changes for their
        // ids are ignored.
        _playerScores.Add(p.id, 0);
      }
    }

    public void AddPointToPlayer(int playerID, int amount = 1)
    {
      if (_playerScores.ContainsKey(playerID))
      {
        _playerScores[playerID] += amount;
        // For example, with pointsToWin 5, a score of 4 and amount 3, the result 7 clamps to 5 and
        // the player wins.
        _playerScores[playerID] = UnityEngine.Mathf.Clamp(_playerScores[playerID], 0, _pointsToWin);

        // Adding a point while already at the cap clamps back to the cap, so the event is raised
        // again.
        if (_playerScores[playerID] == _pointsToWin)
        {
          UnityEngine.Debug.Log("<color=green>[Match]</color> Match ends with Player" + playerID + " as the winner!");
          _endMatch.Event.Raise(playerID);
        }
      }
    }

    public void RemovePointFromPlayer(int playerID, int amount = 1)
    {
      if (_playerScores.ContainsKey(playerID))
      {
        _playerScores[playerID] -= amount;
        _playerScores[playerID] = UnityEngine.Mathf.Clamp(_playerScores[playerID], 0, _pointsToWin);
      }
    }
  }
}
