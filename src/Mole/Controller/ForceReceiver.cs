/*
 * Collects knockback from AddForce into Value, which the controller reads as a movement
 * contribution, and decays it on each physics step. A force with any vertical part tells the motor
 * to leave the ground; landing clears that and drops the vertical velocity. ForceReceived stays
 * true only until that frame's LateUpdate.
 */
using UnityEngine;

namespace Mole.Controller
{
    public class ForceReceiver : MonoBehaviour, IMovementModifier
    {
        public KinematicCharacterController Controller { get; set; }
        public Vector3 Value { get; private set; }
        public bool ForceReceived { get; private set; }

        [SerializeField] private float _mass = 1f;
        [SerializeField] private float _drag = 1f;

        private const float CUTOFF_POINT = 0.2f;

        private bool _wasGrounded;


        private void OnEnable() => Controller?.AddModifier(this);

        private void OnDisable() => Controller?.RemoveModifier(this);


        private void LateUpdate()
        {
            if (ForceReceived)
            {
                ForceReceived = false;
            }
        }


        private void FixedUpdate()
        {
            // On the first grounded step after being airborne, vertical velocity is dropped and
            // MustUnground is cleared.
            if (!_wasGrounded && Controller.IsGrounded)
            {
                Value = new Vector3(Value.x, 0f, Value.z);
                SetGroundedInMotor(false);
            }

            _wasGrounded = Controller.IsGrounded;

            // Small leftovers snap to zero; for example, a magnitude of 0.15 is cleared at once.
            if (Value.magnitude < CUTOFF_POINT)
            {
                Value = Vector3.zero;
            }

            // Exponential decay: with _drag 1 and a 0.02 s step, t is 0.04, so each step keeps 96%
            // of Value.
            Value = Vector3.Lerp(Value, Vector3.zero, (1f + _drag) * Time.deltaTime);
        }

        public void AddForce(Vector3 force)
        {
            ForceReceived = true;

            // Heavier receivers move less: a force of 16 on _mass 2 adds 8.
            Value += force / _mass;

            if (Mathf.Abs(force.y) > 0f)
            {
                SetGroundedInMotor(true);
            }
        }

        private void SetGroundedInMotor(bool grounded)
        {
            var state = Controller.Motor.GetState();
            state.MustUnground = grounded;
            Controller.Motor.ApplyState(state, true);
        }
    }
}
