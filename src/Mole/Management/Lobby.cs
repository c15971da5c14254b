using System.Collections.Generic;
using System.Linq;
using Rewired;
using UnityAtoms.BaseAtoms;
using UnityEngine;

namespace Mole.Management
{
  /// <summary>
  /// A joystick that the System player holds joins with RegisterPlayer as the first player who is not
  /// playing; the all-players-ready event follows whether every playing player stands in a zone.
  /// </summary>
  public class Lobby : MonoBehaviour
  {
    [SerializeField]
    private GameObject _information;

    [SerializeField]
    private LobbyZone[] _zones;

    [SerializeField]
    private IntEventReference _spawnPlayer;

    [SerializeField]
    private BoolEventReference _allPlayersReady;

    private readonly HashSet<int> _playersInZones = new HashSet<int>();

    private bool _allReady;

    private void Awake()
    {
      foreach (var zone in _zones)
      {
        zone.PlayerEntered.AddListener(OnPlayerEntered);
      }
    }

    private void OnDestroy()
    {
      foreach (var zone in _zones)
      {
        zone.PlayerEntered.RemoveListener(OnPlayerEntered);
      }
    }

    private void Update()
    {
      var systemPlayer = ReInput.players.GetSystemPlayer();
      if (!systemPlayer.GetButtonDown(RewiredConsts.Action.RegisterPlayer))
      {
        return;
      }

      foreach (var source in systemPlayer.GetCurrentInputSources(RewiredConsts.Action.RegisterPlayer))
      {
        var player = ReInput.players.Players.FirstOrDefault(p => !p.isPlaying);
        if (player == null)
        {
          break;
        }

        // Taking the joystick also removes it from the System player.
        player.controllers.AddController(source.controller, true);
        player.isPlaying = true;
        _spawnPlayer.Event?.Raise(player.id);
      }

      UpdateReadiness();
    }

    public void SetInformation(bool active)
    {
      _information.SetActive(active);
    }

    private void OnPlayerEntered(bool entered, Player player, GameObject character)
    {
      if (entered)
      {
        _playersInZones.Add(player.id);
      }
      else
      {
        _playersInZones.Remove(player.id);
      }

      UpdateReadiness();
    }

    /// <summary>
    /// Raised only on a change: true once every playing player (at least one) is in a zone, false
    /// when that stops.
    /// </summary>
    private void UpdateReadiness()
    {
      var playing = ReInput.players.Players.Where(p => p.isPlaying).ToList();
      var allReady = playing.Count > 0 && playing.All(p => _playersInZones.Contains(p.id));
      if (allReady == _allReady)
      {
        return;
      }

      _allReady = allReady;
      _allPlayersReady.Event?.Raise(allReady);
    }
  }
}
