/*
 * Keeps the number of Throwable objects in the scene at throwablesInSceneBeginning. Each frame it
 * counts them and, when short, spawns one new throwable at a random spawn point flagged for items.
 * A shortfall of three is therefore refilled over three frames.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mole.Gameplay
{
    public class ItemSpawnHandler : MonoBehaviour
    {
        [SerializeField] private GameObject _throwablePrefab = default;
        [SerializeField] private int throwablesInSceneBeginning = 14;
        private List<SpawnPoint> _spawnPoints;
        private Throwable[] throwables;

        private void Awake() {
            // HasFlag also accepts points flagged for both players and items.
            _spawnPoints = FindObjectsOfType<SpawnPoint>().Where(x => x.AllowedObjects.HasFlag(SpawnPoint.AllowedObjectsFlags.Items)).ToList();
        }

        private void Update() {
            throwables = FindObjectsOfType<Throwable>();
            if (throwables.Length < throwablesInSceneBeginning) {
                _spawnPoints[Random.Range(0, _spawnPoints.Count)].Spawn(_throwablePrefab);
            }
        }
    }
}
