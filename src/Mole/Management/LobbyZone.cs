/*
 * Turns its collider into a trigger and reports Player-tagged objects that have a
 * CharacterInputReader through PlayerEntered. It passes true on entry and false on exit, along
 * with the matching Rewired player and the object. While a Player-tagged object stays inside, it
 * tells the lobby to show information, unless this zone is tagged Execution; on exit it hides it.
 */
using Mole.Controller;
using Rewired;
using UnityEngine;
using UnityEngine.Events;

namespace Mole.Management
{
  [RequireComponent(typeof(Collider))]
  public class LobbyZone : MonoBehaviour
  {
    public class EnteredEvent : UnityEvent<bool, Player, GameObject>
    { }

    public EnteredEvent PlayerEntered { get; } = new EnteredEvent();

    [SerializeField]
    private Lobby _lobby;

    private void Awake()
    {
      var col = GetComponent<Collider>();

      // Set in Awake so the trigger callbacks fire whatever the collider's inspector setting is.
      col.isTrigger = true;
    }

    private void OnTriggerEnter(Collider other)
    {
      if (other.CompareTag("Player") && other.TryGetComponent<CharacterInputReader>(out var inputReader))
      {
        var player = ReInput.players.GetPlayer(inputReader.playerID);
        PlayerEntered.Invoke(true, player, other.gameObject);
      }
    }

    private void OnTriggerExit(Collider other)
    {
      if (other.CompareTag("Player") && other.TryGetComponent<CharacterInputReader>(out var inputReader))
      {
        var player = ReInput.players.GetPlayer(inputReader.playerID);
        PlayerEntered.Invoke(false, player, other.gameObject);
        // Hides lobby information whenever a qualifying player leaves, even if another player is
        // still inside.
        _lobby.SetInformation(false);
      }
    }
    private void OnTriggerStay(Collider other)
    {
      if (other.CompareTag("Player"))
      {
        // Execution-tagged zones never show lobby information, but leaving them still hides it.
        if (gameObject.CompareTag("Execution"))
        {
          return;
        }

        _lobby.SetInformation(true);
      }
    }
  }
}
