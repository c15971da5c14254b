/*
 * Puts the controller into the Dead state while enabled and registers a zero movement
 * contribution, so the modifier moves nothing itself; disabling it unregisters it.
 */
using UnityEngine;

namespace Mole.Controller
{
    public class DeathModifier : MonoBehaviour, IMovementModifier
    {
        public KinematicCharacterController Controller { get; set; }
        public Vector3 Value => Vector3.zero;

        private void OnEnable()
        {
            Controller?.AddModifier(this);
            Controller?.ChangeState(KinematicCharacterController.State.Dead);
        }

        private void OnDisable() => Controller?.RemoveModifier(this);
    }
}
