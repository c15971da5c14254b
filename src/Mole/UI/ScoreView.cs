/*
 * Builds one score item per Rewired player when it wakes, tinted with that player's material
 * colour and parented under _parent or this transform. Each enable shows only the items of players
 * currently playing, after waiting for the end of the frame, and each disable hides every item.
 */
using Mole.Management;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mole.UI {
  public class ScoreView : MonoBehaviour {
    [SerializeField] [Tooltip("OPTIONAL parameter. If null takes itself as parent!")]
    Transform _parent;

    [SerializeField] GameObject _scoreViewItem;

    [SerializeField] Material[] _playerMaterials;

    Dictionary<int, ScoreViewItem> _items;

    private void Awake() {
      if (_parent == null) {
        _parent = transform;
      }

      _items = new Dictionary<int, ScoreViewItem>();
      foreach (Player player in ReInput.players.Players) {
        ScoreViewItem item = Instantiate(_scoreViewItem, _parent).GetComponent<ScoreViewItem>();
        // The player id indexes _playerMaterials directly, so the array needs an entry for every
        // player id; player 2 takes element 2.
        item.Init(player.id, player.name, _playerMaterials[player.id].color);
        _items.Add(player.id, item);
      }
    }

    private void OnEnable() {
      StartCoroutine(EnableNextFrame());
    }

    private void OnDisable() {
      foreach (ScoreViewItem item in _items.Values) {
        item.Hide();
      }
    }

    IEnumerator EnableNextFrame() {
      yield return new WaitForEndOfFrame();
      foreach (Player player in ReInput.players.Players.Where(p => p.isPlaying)) {
        if (_items.TryGetValue(player.id, out ScoreViewItem item)) {
          item.Show();
        }
      }
    }
  }
}
