/*
 * Turns the character to face its horizontal movement each frame, easing the yaw with
 * SmoothDampAngle and keeping the current heading while it stands still.
 */
using UnityEngine;

namespace Mole.Controller
{
    [RequireComponent(typeof(CharacterController))]
    public class SmoothRotation : MonoBehaviour
    {
        [SerializeField] private float _turnSmoothTime = 0.05f;

        private float _turnSmoothSpeed;

        private CharacterController _controller;


        private void Awake() => _controller = GetComponent<CharacterController>();


        private void LateUpdate()
        {
            var velocity = _controller.velocity;
            velocity.y = 0;

            if (velocity == Vector3.zero)
            {
                return;
            }

            // Yaw is measured from +z toward +x, so a velocity of (1, 0, 0) gives 90 degrees.
            var targetYAngle = Mathf.Atan2(velocity.x, velocity.z) * Mathf.Rad2Deg;

            // _turnSmoothSpeed carries the damping's angular velocity between frames. Writing only
            // the y angle resets pitch and roll to zero.
            _controller.transform.eulerAngles = Vector3.up *
                                                Mathf.SmoothDampAngle(_controller.transform.eulerAngles.y,
                                                                      targetYAngle,
                                                                      ref _turnSmoothSpeed,
                                                                      _turnSmoothTime);
        }
    }
}
