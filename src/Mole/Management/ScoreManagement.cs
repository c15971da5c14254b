/*
 * Persistent singleton that creates a Match when the start-match event fires and turns
 * player-killed events into score changes. A kill with a killer id adds a point to the killer,
 * while a killer id of -1 removes a point from the victim. PlayerScores shows the current match's
 * scores and is empty while no match is running.
 */
using UnityEngine;
using UnityAtoms.BaseAtoms;

namespace Mole.Management
{
  public class ScoreManagement : MonoBehaviour
  {
    public System.Collections.Generic.IReadOnlyDictionary<int, int> PlayerScores
    {
      get
      {
        if (_currentMatch == null)
        {
          // Returns a new empty dictionary on each call, so callers get an empty result rather
          // than null.
          return new System.Collections.Generic.Dictionary<int, int>();
        }
        
        return _currentMatch.PlayerScores;
      }
    }

    [SerializeField]
    private IntReference _pointsToWin;

    [SerializeField]
    private IntPairEventReference _playerKilledByEvent;

    [SerializeField]
    private VoidBaseEventReference _startMatch;

    [SerializeField]
    private IntEventReference _endMatch;

    private Match _currentMatch;

    #region Statics

    /// <summary>
    /// Call ScoreManagement.Instance to access public methods and
    /// fields in ScoreManagement
    /// </summary>
    public static ScoreManagement Instance { get => _instance; }

    private static ScoreManagement _instance;

    private void Awake()
    {
      if (_instance != null)
      {
        Destroy(this);
        return;
      }
      _instance = this;
      DontDestroyOnLoad(gameObject);

      if (_playerKilledByEvent == null)
      {
        Debug.LogError("The PlayerKilledBy-Reference was null!");
      }

      if (_startMatch == null)
      {
        Debug.LogError("The StartMatch-Reference was null!");
      }

      if (_endMatch == null)
      {
        Debug.LogError("The EndMatch-Reference was null!");
      }
    }

    private void OnEnable()
    {
      // Handlers are attached only while the component is enabled; the null-conditional skips an
      // event reference with no event assigned.
      _startMatch.Event?.Register(StartMatch);
      _playerKilledByEvent.Event?.Register(HandlePlayerKilledBy);
    }

    private void OnDisable()
    {
      _startMatch.Event?.Unregister(StartMatch);
      _playerKilledByEvent.Event?.Unregister(HandlePlayerKilledBy);
    }

    #endregion

    public void StartMatch()
    {
      // Each call replaces any running match, resets all scores to zero and reads the current
      // points-to-win value.
      _currentMatch = new Match(_pointsToWin.Value, _endMatch);
    }

    public void StopMatch()
    {
      // Afterwards kill events are ignored and PlayerScores is empty until the next StartMatch.
      _currentMatch = null;
    }

    private void HandlePlayerKilledBy(IntPair playerKilledBy)
    {
      if (_currentMatch == null)
      {
        return;
      }

      // Item1 is the victim and Item2 the killer, with -1 meaning no killer; for example (2, 0)
      // gives player 0 a point, and (2, -1) takes one from player 2.
      if (playerKilledBy.Item2 != -1)
      {
        _currentMatch.AddPointToPlayer(playerKilledBy.Item2);
        return;
      }

      _currentMatch.RemovePointFromPlayer(playerKilledBy.Item1);
    }
  }
}
