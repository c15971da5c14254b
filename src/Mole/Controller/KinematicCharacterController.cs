/*
 * Drives a character through KinematicCharacterMotor, which calls back into this class for
 * velocity and rotation. The target velocity is the sum of the Value of every IMovementModifier
 * added through AddModifier and not yet removed, with gravity added while airborne. Modifiers
 * under the character get their Controller set in Awake. The class also holds the character's
 * State and death flag, remembers which player last hit it for a limited time, and collects the
 * colliders struck while dashing, which ColliderHits exposes until the next velocity update.
 */
using KinematicCharacterController;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Mole.Controller
{
    public struct ControllerCollision
    {
        public Collider collider;
        public Vector3 normal;
        public Vector3 hitPoint;

        public ControllerCollision(Collider collider, Vector3 normal, Vector3 hitPoint) {
            this.collider = collider;
            this.normal = normal;
            this.hitPoint = hitPoint;
        }
    }

    /// <summary>
    /// Execution order -1 makes this Awake run before scripts at the default order, so the motor
    /// link and each modifier's Controller are set early.
    /// </summary>
    [RequireComponent(typeof(KinematicCharacterMotor))]
    [DefaultExecutionOrder(-1)]
    public class KinematicCharacterController : MonoBehaviour, ICharacterController
    {
        public enum State { Walking, Digging, Dashing, Charging, Leaping, Stunned, Dead }
        [SerializeField] private Vector3 _gravity = new Vector3(0, -9.81f, 0);
        [SerializeField] private CharacterInputReader _characterInputReader = default;
        [SerializeField] private Transform _hand = default;
        /// <summary>
        /// How long, in real seconds, LastHitBy keeps a player ID before it is cleared to -1.
        /// </summary>
        [SerializeField] private float _memoryOfHitterInSeconds = 5f;
        private Coroutine _forgetWhoHitMeRoutine;
        private int _lastHitBy = -1;
        /// <summary>
        /// Downward speed gathered since the character last stood on stable ground; UpdateVelocity
        /// builds and resets it.
        /// </summary>
        private Vector3 _fallingVelocity = Vector3.zero;

        private readonly List<IMovementModifier> _modifiers = new List<IMovementModifier>();
        private readonly List<ControllerCollision> _colliderHits = new List<ControllerCollision>();

        public KinematicCharacterMotor Motor { get; private set; }
        public State CurrentState { get; private set; }
        public bool IsDead { get; private set; }

        public int LastHitBy {
            get=> _lastHitBy;
            // Each assignment stops any pending clear and starts a new one, so the newest hitter
            // always gets the full memory time.
            set {
                _lastHitBy = value;
                if (_forgetWhoHitMeRoutine != null) {
                    StopCoroutine(_forgetWhoHitMeRoutine);
                    _forgetWhoHitMeRoutine = null;
                }
                _forgetWhoHitMeRoutine = StartCoroutine(ForgetLastHitBy());
            }
        }

        /// <summary>
        /// The player ID of the attached input reader, or -1 without one; Throwable compares it
        /// with ThrownBy.
        /// </summary>
        public int ID => _characterInputReader == null ? -1 : _characterInputReader.playerID;
        public bool HasHammer => _hand.childCount > 0;
        public IReadOnlyList<ControllerCollision> ColliderHits => _colliderHits;
        public bool IsGrounded => Motor.GroundingStatus.IsStableOnGround;

        private void Awake() {
            Motor = GetComponent<KinematicCharacterMotor>();
            Motor.CharacterController = this;
            // The true argument includes inactive children, so disabled modifiers are linked too.
            foreach (IMovementModifier mod in GetComponentsInChildren<IMovementModifier>(true)) {
                mod.Controller = this;
            }
        }

        public void BeforeCharacterUpdate(float deltaTime) { 
        }

        public void AfterCharacterUpdate(float deltaTime) { 
        }

        public void OnDiscreteCollisionDetected(Collider hitCollider) { 
        }

        public void PostGroundingUpdate(float deltaTime) { 
        }

        public void OnGroundHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport) { 
        }

        public void ProcessHitStabilityReport(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, Vector3 atCharacterPosition, Quaternion atCharacterRotation, ref HitStabilityReport hitStabilityReport) { 
        }

        /// <summary>
        /// Only dashes record hits. Each collider is stored once, with the normal and point of its
        /// first hit since the list was last cleared.
        /// </summary>
        public void OnMovementHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport) {
            if (CurrentState != State.Dashing) {
                return;
            }
            if (_colliderHits.FindAll(x => x.collider == hitCollider).Count <= 0) {
                _colliderHits.Add(new ControllerCollision(hitCollider, hitNormal, hitPoint));
            }
        }

        public bool IsColliderValidForCollisions(Collider coll) {
            return true;
        }

        private Vector3 _moveVelocity = Vector3.zero;

        public void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime) {
            // Cleared at the start of each velocity update, so ColliderHits holds only hits
            // reported since this call.
            _colliderHits.Clear();
            Vector3 target = Vector3.zero;
            foreach (IMovementModifier modifier in _modifiers) {
                target += modifier.Value;
            }
            // Frame-rate-independent smoothing: at deltaTime 0.02 the factor is 1 - e^-0.3, about
            // 0.26, so roughly a quarter of the gap to the target closes each step. Longer steps
            // close more.
            float smoothing = 1f - Mathf.Exp(-15 * deltaTime);
            currentVelocity = Vector3.Lerp(currentVelocity, target, smoothing);
            if (!IsGrounded) {
                // Falling speed builds up across frames while airborne and resets on stable
                // ground. The smoothing kept all of it but its smoothed share, so only that share
                // and this step's gravity are added back.
                currentVelocity += smoothing * _fallingVelocity + _gravity * deltaTime;
                _fallingVelocity += _gravity * deltaTime;
            } else {
                _fallingVelocity = Vector3.zero;
            }
            _moveVelocity = currentVelocity;
        }

        public void UpdateRotation(ref Quaternion currentRotation, float deltaTime) {
            // Without horizontal movement the current facing is kept.
            if (_moveVelocity.x == 0 && _moveVelocity.z == 0) {
                return;
            }

            // Atan2(x, z) gives the yaw measured from world forward toward right, so a velocity of
            // (1, 0, 0) yields 90 degrees.
            float toRotAngle = Mathf.Atan2(_moveVelocity.x, _moveVelocity.z) * Mathf.Rad2Deg;
            float velocityToLerp = 0f;
            // The damping velocity starts at zero on every call and the smooth time is 0.01
            // seconds, so most of the turn happens within one frame.
            float smoothEulerAngles = Mathf.SmoothDampAngle(transform.eulerAngles.y, toRotAngle, ref velocityToLerp, 0.01f);
            currentRotation = Quaternion.Euler(Vector3.up * smoothEulerAngles);
        }

        /// <summary>
        /// Only stores the state. In this class only OnMovementHit reads it, recording hits while
        /// Dashing.
        /// </summary>
        public void ChangeState(State state) {
            CurrentState = state;
        }

        public void AddModifier(IMovementModifier modifier) {
            _modifiers.Add(modifier);
        }

        public void RemoveModifier(IMovementModifier modifier) {
            _modifiers.Remove(modifier);
        }

        /// <summary>
        /// Sets IsDead once; later calls return early, and CurrentState is left unchanged.
        /// </summary>
        public void Kill() {
            if (IsDead) {
                return;
            }
            IsDead = true;
        }

        private IEnumerator ForgetLastHitBy() {
            // A real-time wait, so the countdown is unaffected by Time.timeScale.
            yield return new WaitForSecondsRealtime(_memoryOfHitterInSeconds);
            LastHitBy = -1;
        }

        private void OnDrawGizmosSelected() {
            Gizmos.DrawRay(transform.position, transform.forward);
        }
    }
}
