/*
 * Runs an object that characters carry and throw, through three phases. While held, it is parented
 * to a hand and pinned there. While flying, it moves under the impulses from Throw, with gravity
 * restored. At rest, which starts once the rigidbody sleeps or once it lands after hitting a
 * player, gravity is off, the collider is a trigger and the outline shows. Hitting any player
 * other than the thrower pushes that player through its ForceReceiver by the stored throw impulse
 * and records the thrower as the last hitter.
 */
using Mole.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mole.Gameplay
{
    using Mole.Controller;
    [RequireComponent(typeof(Rigidbody), typeof(Collider))]
    public class Throwable : MonoBehaviour
    {
        [SerializeField] private ParticleSystem _particles = default;
        [SerializeField] private Outline _outline = default;
        [SerializeField] private float _strength = 1f;
        [SerializeField] private float _hitStrength = 0.5f;
        private bool _inHand = false;
        private Rigidbody _rb;
        private Collider _collider;
        private bool _collidedWithPlayer = false;
        /// <summary>
        /// Character states in which Pickup is accepted.
        /// </summary>
        private List<KinematicCharacterController.State> _validPickUpStates;

        /// <summary>
        /// Player ID of the character that threw it, compared with KinematicCharacterController.ID
        /// to skip the thrower.
        /// </summary>
        public int ThrownBy { get; set; }

        /// <summary>
        /// Linear impulse of the last throw, reused to scale knockback.
        /// </summary>
        private Vector3 _startVelocity = Vector3.zero;

        private void Awake() {
            _rb = GetComponent<Rigidbody>();
            _collider = GetComponent<Collider>();
            _validPickUpStates = new List<KinematicCharacterController.State>() { KinematicCharacterController.State.Walking, KinematicCharacterController.State.Dashing };
        }

        private void Update() {
            if (_inHand) {
                // Held objects are pinned to the hand every frame, so physics cannot pull them
                // away.
                transform.localPosition = Vector3.zero;
            }
            // A resting object becomes a trigger without gravity, so characters pass through it
            // and a Thrower's trigger can pick it up.
            if (_rb.IsSleeping() && !_inHand) {
                _rb.useGravity = false;
                _collider.isTrigger = true;
            }
            if (_outline!=null) {
                // The outline marks only loose objects that are triggers, which are the ones that
                // can be picked up.
                if (_collider.isTrigger && !_inHand) {
                    _outline.enabled = true;
                } else {
                    _outline.enabled = false;
                }
            }
      
        }

        private void OnCollisionEnter(Collision collision) {
            if (collision.gameObject.CompareTag("Player")) {
                if (collision.rigidbody == null) {
                    return;
                }
                if (!collision.gameObject.TryGetComponent(out KinematicCharacterController controller)) {
                    return;
                }
                // The thrower is never knocked back by its own throw.
                if (controller.ID == ThrownBy) {
                    return;
                }
                Vector3 velocity;
                if (_inHand) {
                    // Example: a throw impulse of (0, 0, 10) gives a knockback of (0, 0, 5) while
                    // held with _hitStrength 0.5, and (0, 0, 10) in flight with _strength 1.
                    velocity = _startVelocity * _hitStrength;
                } else {
                    velocity = _startVelocity * _strength;
                }
                controller.LastHitBy = ThrownBy;
                collision.gameObject.GetComponentInChildren<ForceReceiver>().AddForce(velocity);
                _collidedWithPlayer = true;
                _particles.Play();
            } else if (collision.gameObject.CompareTag("Ground")) {
                // Only after a player hit does landing stop the object at once; other landings let
                // it move on until it sleeps.
                if (_collidedWithPlayer) {
                    _rb.useGravity = false;
                    _collider.isTrigger = true;
                    _rb.velocity = Vector3.zero;
                    _rb.angularVelocity = Vector3.zero;
                }
            }
        }

        private void OnTriggerExit(Collider other) {
            if (_inHand) {
                return;
            }
            if (other.gameObject.CompareTag("Player")) {
                if (!other.TryGetComponent(out KinematicCharacterController kcc)) {
                    return;
                }
                if (kcc.ID == ThrownBy) {
                    // A thrown object that is still a trigger turns solid only after leaving its
                    // thrower's collider.
                    _collider.isTrigger = false;
                }
            }
        }

        public void Pickup(Transform parent) {
            // Pickup is refused unless an ancestor of parent has a controller in a pick-up state
            // whose hand is empty.
            if (parent.TryGetComponentInParent(out KinematicCharacterController controller)) {
                if (_validPickUpStates.Contains(controller.CurrentState)) {
                    if (controller.HasHammer == false) {
                        transform.SetParent(parent);
                        transform.localPosition = Vector3.zero;
                        transform.localRotation = Quaternion.identity;
                        _inHand = true;
                        _rb.useGravity = false;
                        // Resets the player-hit flag so the next throw starts fresh.
                        _collidedWithPlayer = false;
                    }

                }
            }
        }

        public void Throw(Vector3 linearImpulse, Vector3 angularImpulse) {
            _startVelocity = linearImpulse;
            _rb.AddForce(linearImpulse, ForceMode.Impulse);
            _rb.AddTorque(angularImpulse, ForceMode.Impulse);
            _inHand = false;
            transform.SetParent(null);
            // Gravity returns only after the current frame ends.
            System.Action nextFrame = () => _rb.useGravity = true;
            StartCoroutine(ExecuteNextFrame(nextFrame));
        }

        private IEnumerator ExecuteNextFrame(System.Action action) {
            yield return new WaitForEndOfFrame();
            action.Invoke();
        }
    }
}
