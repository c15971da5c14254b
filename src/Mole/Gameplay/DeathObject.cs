/*
 * Kills a touching character controller through a trigger or collision, raises an event with its
 * ID and last attacker, and optionally destroys whatever touched it.
 */
using Mole.Controller;
using UnityAtoms.BaseAtoms;
using UnityEngine;

namespace Mole.Gameplay
{
	[RequireComponent(typeof(Collider))]
	public class DeathObject : MonoBehaviour
	{
		[SerializeField]
		private IntPairEventReference _playerKilledBy;
		[SerializeField]
		private bool _destroyOnCollision;

		public bool DestroyOnCollision { get => _destroyOnCollision; set => _destroyOnCollision = value; }

		private void OnTriggerEnter(Collider other)
		{
			Kill(other.gameObject);
		}

		private void OnCollisionEnter(Collision collision)
		{
			Kill(collision.gameObject);
		}

		private void Kill(GameObject go)
		{
			// The IsDead check keeps a dead character from being killed and reported twice.
			if (go.TryGetComponent<Controller.KinematicCharacterController>(out var kcc) && !kcc.IsDead)
			{
				Debug.Log($"<color=purple>[DeathObject]</color> Killing player {go.name}");

				kcc.Kill();
				_playerKilledBy?.Event?.Raise(new IntPair { Item1 = kcc.ID, Item2 = kcc.LastHitBy });
			}

			// Destruction applies to any touching object, not only characters.
			if (_destroyOnCollision)
			{
				Destroy(go);
			}
		}
	}
}
