/*
 * Runs a short dash as a movement modifier. Enabling it registers with the controller, switches to
 * the Dashing state and looks for a target; Value then supplies the dash velocity until
 * IsDashComplete turns true. Without a target, the first SetInput call fixes the direction and
 * only the timer runs. With a target, Update re-aims at it on the horizontal plane each frame and
 * ends the dash if the target becomes Dead or Digging. On contact it marks the hit, moves the
 * target's throwable to this player and pushes the target through its ForceReceiver.
 */
using System.Collections.Generic;
using UnityEngine;
using Mole.Gameplay;
using Mole.Util;

namespace Mole.Controller
{
    public class DashModifier : MonoBehaviour, IMovementModifier
    {
        public KinematicCharacterController Controller { get; set; }
        /// <summary>
        /// Speed times direction. The direction stays zero until SetInput or a target sets it, so
        /// the modifier adds no movement before then.
        /// </summary>
        public Vector3 Value => _dashSpeed * _targetVector;
        /// <summary>
        /// With the defaults the dash lasts 0.075 s, so at 60 units/s it covers at most about 4.5
        /// units, or less if it strikes the target first.
        /// </summary>
        public bool IsDashComplete => _duration >= _dashDuration || _targetHit;

        [SerializeField] private float _dashSpeed = 60f;
        [SerializeField] private float _dashDuration = 0.075f;
        [SerializeField] private float _strength = 5f;
        [SerializeField] private float _maxDistance = 7.5f;
        [SerializeField] private float _fieldOfView = 45f;

        private Vector3 _targetVector;
        private Transform _target;
        private KinematicCharacterController _targetController;
        /// <summary>
        /// These states rule a player out as a target, both when the target is chosen and during
        /// the dash.
        /// </summary>
        private List<KinematicCharacterController.State> _excludeStates;

        private float _duration;
        private bool _targetHit;


        private void Awake() => _excludeStates = new List<KinematicCharacterController.State>
        {
            KinematicCharacterController.State.Dead,
            KinematicCharacterController.State.Digging
        };

        private void OnEnable()
        {
            Controller?.AddModifier(this);
            Controller?.ChangeState(KinematicCharacterController.State.Dashing);

            // These are reset on every dash so SetInput can take a fresh direction and the
            // previous dash's timer and hit flag do not carry over.
            _targetVector = Vector3.zero;
            _duration = 0f;
            _targetHit = false;

            // Passes _maxDistance, _fieldOfView and the excluded states to the search. A null
            // result leaves the dash untargeted, and _targetController is only read while _target
            // is set.
            _target = Controller.transform.FindNearestPlayer(_maxDistance, _fieldOfView, _excludeStates);
            if (_target)
            {
                _targetController = _target.GetComponent<KinematicCharacterController>();
            }
        }

        private void OnDisable() => Controller?.RemoveModifier(this);

        private void Update()
        {
            if (_target != null)
            {
                UpdateWithTarget();
            }
            else
            {
                UpdateWithoutTarget();
            }
        }

        private void UpdateWithoutTarget()
        {
            _duration += Time.deltaTime;
        }

        private void UpdateWithTarget()
        {
            _duration += Time.deltaTime;

            // Setting the timer to the full duration makes IsDashComplete true at once, so a
            // target that dies or starts digging ends the dash.
            if (_excludeStates.Contains(_targetController.CurrentState))
            {
                _duration = _dashDuration;
                return;
            }

            // Only contacts whose transform is the chosen target count; touching other colliders
            // neither ends the dash nor pushes anything.
            foreach (var hit in Controller.ColliderHits)
            {
                var other = hit.collider;
                if (other.transform == _target)
                {
                    var otherController = other.GetComponent<KinematicCharacterController>();
                    if (otherController)
                    {
                        otherController.LastHitBy = Controller.ID;

                        if (Controller.TryGetComponent(out Thrower myThrower) &&
                            otherController.TryGetComponent(out Thrower otherThrower))
                        {
                            myThrower.GiveThrowable(otherThrower.DropThrowable());
                        }
                    }

                    _targetHit = true;

                    var otherForceReceiver = other.GetComponentInChildren<ForceReceiver>();
                    if (otherForceReceiver)
                    {
                        // The push uses last frame's direction, because UpdateTargetVector runs
                        // after this loop. With _strength 5 and a unit direction, the force has
                        // magnitude 5.
                        otherForceReceiver.AddForce(_strength * _targetVector);
                    }
                }
            }

            // The direction is recomputed every frame toward where the target stands now, so the
            // dash homes in on it.
            UpdateTargetVector();
        }


        private void UpdateTargetVector()
        {
            if (_target == null)
            {
                return;
            }

            _targetVector = _target.position - Controller.transform.position;
            // Zeroing y before Normalize keeps the dash horizontal and at full speed even when the
            // target stands higher or lower.
            _targetVector.y = 0f;
            _targetVector.Normalize();
        }


        public void SetInput(Vector3 v)
        {
            // Only the first input is taken, so steering during the dash is ignored; with a
            // target, the next Update overwrites it anyway.
            if (_targetVector == Vector3.zero)
            {
                _targetVector = v;
            }
        }
    }
}
