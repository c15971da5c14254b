/*
 * Lets a character hold one Throwable in its hand and throw it. A loose throwable is picked up on
 * trigger contact, or handed over through GiveThrowable, but only when the hand is empty. Throw
 * aims at the nearest valid player within range and view, otherwise uses the configured direction,
 * and passes the resulting impulse to Throwable.Throw.
 */
using Mole.Util;
using System.Collections.Generic;
using UnityEngine;

namespace Mole.Gameplay
{
    using Mole.Controller;
    /// <summary>
    /// Kann ein Throwable-GameObject in die Hand nehmen und wieder werfen.
    /// </summary>

    [RequireComponent(typeof(KinematicCharacterController))]
    public class Thrower : MonoBehaviour
    {
        [SerializeField] private Transform _hand = default;
        [SerializeField] private float _maxDistance = 20f;
        [SerializeField] private float _fieldOfView = 45f;
        [SerializeField, Tooltip("x is horizontal direction, y is vertical direction (gets clamped to between 0 and 1 in play mode)")] private Vector2 _throwDirection = Vector2.zero;
        [SerializeField] private float _throwStrength = 1;
        [SerializeField] private float _angularSpeed = 5f;

        private Throwable _throwable;
        private KinematicCharacterController _controller;

        private void Awake() {
            if (_hand == null) {
                Debug.LogError($"[{nameof(Thrower)}-{gameObject.name}] Missing Hand reference! Make sure to set it in the inspector");
            }
            _controller = GetComponent<KinematicCharacterController>();
        }

        private void Start() {
            // ClampMagnitude limits the vector's length to 1, so (2, 2) becomes about (0.71,
            // 0.71), while (0.6, 0.8) is left as it is.
            _throwDirection = Vector2.ClampMagnitude(_throwDirection, 1f);
        }

        private void OnTriggerEnter(Collider other) {
            // Any child of the hand blocks pickup, and a throwable that already has a parent is
            // held elsewhere.
            if (_hand.childCount != 0) {
                return;
            }
            if (!other.TryGetComponent(out Throwable throwable)) {
                return;
            }
            if (throwable.transform.parent != null) {
                return;
            }
            _throwable = throwable;
            _throwable.Pickup(_hand);
        }

        public void Throw() {
            if (_throwable == null) {
                return;
            }
            List<KinematicCharacterController.State> excludeStates = new List<KinematicCharacterController.State> {
                KinematicCharacterController.State.Dead,
                KinematicCharacterController.State.Digging
            };
            // Dead and digging players are not aimed at.
            Transform target = transform.FindNearestPlayer(_maxDistance, _fieldOfView, excludeStates);
            Vector3 throwAmmountForward;
            if (target != null) {
                // With a target, the forward part points straight from the hand to the target at
                // full strength.
                throwAmmountForward = (target.position - _hand.position).normalized * _throwStrength;
            } else {
                // Example without a target: strength 10 and direction (0.8, 0.6) give 8 forward,
                // plus 6 up from the next step.
                throwAmmountForward = _throwDirection.x * _throwStrength * transform.forward;
            }
            Vector3 throwAmmountUp = _throwDirection.y * _throwStrength * transform.up;
            Vector3 throwAmmount = throwAmmountForward + throwAmmountUp;
            // Set before the throw so hitting this character causes no knockback.
            _throwable.ThrownBy = _controller.ID;
            // Spin is around the character's right axis.
            _throwable.Throw(throwAmmount, (transform.right * _angularSpeed));
            _throwable = null;
        }

        public Throwable DropThrowable() {
            if (!_throwable)
                return null;
            var toReturn = _throwable;
            // Only the parent link and this reference are cleared; no impulse is applied.
            toReturn.transform.parent = null;
            _throwable = null;
            return toReturn;
        }

        public void GiveThrowable(Throwable throwable) {
            if(throwable == null
                || _hand.childCount != 0
                || throwable.transform.parent != null)
                return;
            _throwable = throwable;
            _throwable.Pickup(_hand);
        }
    }
}
