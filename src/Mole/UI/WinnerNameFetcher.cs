/*
 * On enable, writes the highest-scoring player's name in that player's material colour.
 */
using Mole.Management;
using Rewired;
using TMPro;
using UnityEngine;
using System.Linq;

namespace Mole.UI {
  public class WinnerNameFetcher : MonoBehaviour {
    [SerializeField] TMP_Text _name;

    [SerializeField] Material[] _playerMaterials;

    private void OnEnable() {
      // On equal scores Aggregate keeps the earlier pair in enumeration order.
      int winnerID = ScoreManagement.Instance.PlayerScores.Aggregate((x, y) => x.Value > y.Value ? x : y).Key;
      _name.text = ReInput.players.Players[winnerID].name;
      _name.color = _playerMaterials[winnerID].color;
    }
  }
}
