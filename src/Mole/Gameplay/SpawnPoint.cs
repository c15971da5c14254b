/*
 * Marks a place where players, items or both can be spawned. Each spawn puts the point on a short
 * cooldown, so callers can prefer points that were not just used.
 */
using Mole.Controller;
using System;
using UnityEngine;

namespace Mole.Gameplay
{
    public class SpawnPoint : MonoBehaviour
    {
        [Flags] public enum AllowedObjectsFlags { Players = 1, Items = 2 }

        [SerializeField] private AllowedObjectsFlags _allowedObjects = default;
        [SerializeField] private float _cooldownAfterSpawning = 1f;
        private float _cooldownTime = 0;

        public AllowedObjectsFlags AllowedObjects => _allowedObjects;
        /// <summary>
        /// Available once the countdown reaches zero or below; a 1-second cooldown at 60 frames per
        /// second takes about 60 frames.
        /// </summary>
        public bool IsAvailable => _cooldownTime <= 0;

        private void Update() {
            if (_cooldownTime > 0) {
                _cooldownTime -= Time.deltaTime;
            }
        }

        public GameObject Spawn(GameObject objectToSpawn) {
            // A null prefab spawns nothing and leaves the cooldown untouched.
            if (objectToSpawn == null) {
                return null;
            }
            _cooldownTime = _cooldownAfterSpawning;
            // The instance takes the point's position but no rotation of its own.
            return Instantiate(objectToSpawn, transform.position, Quaternion.identity);
        }

        private void OnDrawGizmosSelected() {
            Gizmos.DrawIcon(transform.position, "G_PlayerSpawn.png", true);
        }
    }
}
