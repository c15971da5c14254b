/*
 * Supplies walking movement: enabling enters the Walking state, and Value scales the latest input
 * by _movementSpeed, so input (1, 0, 0) gives 5 units/s with the default.
 */
using UnityEngine;

namespace Mole.Controller
{
    public class WalkingModifier : MonoBehaviour, IMovementModifier
    {
        public KinematicCharacterController Controller { get; set; }
        public Vector3 Value => _inputVector * _movementSpeed;

        [SerializeField] private float _movementSpeed = 5f;

        private Vector3 _inputVector;


        private void OnEnable()
        {
            Controller?.AddModifier(this);
            Controller?.ChangeState(KinematicCharacterController.State.Walking);
        }

        private void OnDisable() => Controller?.RemoveModifier(this);


        public void SetInput(Vector3 v) => _inputVector = v;
    }
}
