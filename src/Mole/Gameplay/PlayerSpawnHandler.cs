/*
 * Spawns player characters and binds them to their Rewired player. Awake does this for every
 * playing player, and it happens again whenever the spawn event raises a player ID. Each spawn
 * picks a spawn point flagged for players and instantiates the prefab there. It then points the
 * input reader at the player, colors the character with a material chosen by player ID, and adds
 * it to the camera's target group if one exists.
 */
using Cinemachine;
using Mole.Controller;
using Mole.Util;
using Rewired;
using System.Collections.Generic;
using System.Linq;
using UnityAtoms.BaseAtoms;
using UnityEngine;

namespace Mole.Gameplay
{
    public class PlayerSpawnHandler : MonoBehaviour
    {
        [SerializeField] private IntEventReference _spawnPlayerEvent = default;
        [SerializeField] private GameObject _playerPrefab = default;
        [SerializeField] private Material[] _playerMaterials = default;
        [SerializeField] private bool _useRandomSpawnPoint = true;
        private List<SpawnPoint> _spawnPoints;
        private CinemachineTargetGroup _targetGroup;

        private void Awake() {
            _spawnPoints = FindObjectsOfType<SpawnPoint>().Where(x => x.AllowedObjects.HasFlag(SpawnPoint.AllowedObjectsFlags.Players)).ToList();
            _targetGroup = FindObjectOfType<CinemachineTargetGroup>();
            Debug.Log($"<color=green>[PlayerSpawnHandler]</color> Found {_spawnPoints.Count} valid Player SpawnPoints");
            foreach (Player player in ReInput.players.Players.Where(p => p.isPlaying)) {
                Respawn(player.id);
            }
        }

        private void OnEnable() {
            // Registered only while enabled; the raised int is taken as the player ID to spawn.
            _spawnPlayerEvent.Event?.Register(Respawn);
        }

        private void OnDisable() {
            _spawnPlayerEvent.Event?.Unregister(Respawn);
        }

        private void Respawn(int playerID) {
            SpawnPoint spawnPoint;
            if (_useRandomSpawnPoint) {
                // When every point is on cooldown, any point is used, as the fixed mapping does.
                var availSpawnPoints = _spawnPoints.Where(sp => sp.IsAvailable).ToList();
                if (availSpawnPoints.Count == 0) {
                    availSpawnPoints = _spawnPoints;
                }
                // Random.Range with int arguments excludes the upper bound, so the index stays
                // inside the list.
                spawnPoint = availSpawnPoints[Random.Range(0, availSpawnPoints.Count)];
            } else {
                // The fixed mapping wraps by point count: with 4 points, player 5 uses point 1.
                spawnPoint = _spawnPoints[playerID % _spawnPoints.Count];
            }
            CharacterInputReader characterInputReader = spawnPoint.Spawn(_playerPrefab).GetComponent<CharacterInputReader>();
            characterInputReader.playerID = playerID;
            // Makes the reader look up the player for the new ID; otherwise it keeps whatever
            // player it found with the prefab's ID.
            characterInputReader.ReloadPlayerInput();
            // Materials also wrap by player ID, so with 4 materials players 0 and 4 share one.
            Material playerMaterial = _playerMaterials[playerID % _playerMaterials.Length];
            if (characterInputReader.TryGetComponent(out Outline outline)) {
                outline.OutlineColor = playerMaterial.color;
            }
            if (characterInputReader.TryGetComponentInChildren(out SkinnedMeshRenderer skinnedMeshRenderer)) {
                skinnedMeshRenderer.material = playerMaterial;
            }
            if(_targetGroup) {
                // Adds the character with weight 1 and radius 5.
                _targetGroup.AddMember(characterInputReader.transform, 1f, 5f);
            }
           
        }
    }
}
