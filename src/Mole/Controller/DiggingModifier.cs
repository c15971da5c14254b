/*
 * Handles the burrowed phase. While enabled it registers with the controller, enters the Digging
 * state, sinks the model, moves the character to the dig layer and turns input into movement
 * through Value. Each frame it advances the timer that MaxDurationExceeded checks and redraws a
 * dash line toward an eligible player. Disabling reverses the model offset, the layer and the
 * line. The cooldown is only a flag: StartCooldown sets it for _cooldown seconds, and enabling
 * clears it.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Mole.Util;

namespace Mole.Controller
{
    public class DiggingModifier : MonoBehaviour, IMovementModifier
    {
        public KinematicCharacterController Controller { get; set; }
        public Vector3 Value => _inputVector * _movementSpeed;

        /// <summary>
        /// With the default 2.5 s this turns true after 2.5 s of digging; nothing here ends the dig
        /// when it does.
        /// </summary>
        public bool MaxDurationExceeded => _timer >= _maxDuration;
        public bool IsDiggingOnCooldown => _isOnCooldown;

        [SerializeField] private float _movementSpeed = 5f;
        [SerializeField] private float _maxDuration = 2.5f;
        [SerializeField] private float _cooldown = 2.5f;
        [SerializeField] private float _verticalPositionOffset = 0.15f;
        [SerializeField] private float _modelChangeDuration = 0.25f;

        [SerializeField] private Transform _model;
        [SerializeField] private LayerMask _undigLayer;
        [SerializeField] private LayerMask _digLayer;

        [Header("Dash related")]
        [SerializeField] private DashLine _dashLine;
        [SerializeField] private float _maxDistance = 15f;
        [SerializeField] private float _fieldOfView = 45f;

        private Vector3 _inputVector;
        private float _timer;

        private bool _isOnCooldown;

        private Transform _target;


        private float _initialYPositionModel;
        /// <summary>
        /// Built in Start. UpdateDashLine reads it, and Update only runs after Start.
        /// </summary>
        private List<KinematicCharacterController.State> _excludeStates;


        private void Awake() => _initialYPositionModel = _model.transform.localPosition.y;
        private void Start()
        {
            // Tints the line with the character's mesh colour and hides it until a dig starts.
            if (Controller.TryGetComponentInChildren(out SkinnedMeshRenderer res, false) && _dashLine)
            {
                _dashLine.SetColor(res.material.color);
                _dashLine.gameObject.SetActive(false);
            }
            _initialYPositionModel = _model.transform.localPosition.y;

            _excludeStates = new List<KinematicCharacterController.State>
            {
                KinematicCharacterController.State.Dead,
                KinematicCharacterController.State.Digging
            };
        }

        private void OnEnable()
        {
            Controller?.AddModifier(this);
            Controller?.ChangeState(KinematicCharacterController.State.Digging);

            _timer = 0f;
            _isOnCooldown = false;

            // The line is shown here, but the next Update hides it again if no target is found.
            if (_dashLine)
            {
                _dashLine.gameObject.SetActive(true);
            }

            // Sinks the model by _verticalPositionOffset over _modelChangeDuration (0.15 units
            // over 0.25 s by default); OnDisable tweens it back to the stored height.
            _model.DOLocalMoveY(_initialYPositionModel - _verticalPositionOffset, _modelChangeDuration);
            // Converts a one-bit layer mask to its layer index: a mask value of 256 (bit 8) gives
            // log2 256 = 8. The mask needs exactly one bit set for the cast to land on a whole
            // layer number.
            Controller.gameObject.layer = (int)Mathf.Log(_digLayer.value, 2);
        }

        private void OnDisable()
        {
            if (_dashLine)
            {
                _dashLine.gameObject.SetActive(false);
            }

            Controller?.RemoveModifier(this);

            _model.DOLocalMoveY(_initialYPositionModel, _modelChangeDuration);
            Controller.gameObject.layer = (int)Mathf.Log(_undigLayer.value, 2);
        }


        private void Update()
        {
            _timer += Time.deltaTime;
            UpdateDashLine();
        }

        private void UpdateDashLine()
        {
            if (!_dashLine)
            {
                return;
            }
            // The search runs again every frame with _maxDistance and _fieldOfView (15 and 45 by
            // default), so the line follows whichever player qualifies now.
            _target = Controller.transform.FindNearestPlayer(_maxDistance, _fieldOfView, _excludeStates);
            if (_target)
            {
                // SetActive is called only when the visibility actually changes, not every frame.
                if (!_dashLine.gameObject.activeSelf)
                {
                    _dashLine.gameObject.SetActive(true);
                }
                _dashLine.StartPosition = Controller.transform.position;
                _dashLine.EndPosition = _target.position;
            }
            else
            {
                if (_dashLine.gameObject.activeSelf)
                {
                    _dashLine.gameObject.SetActive(false);
                }
            }
        }

        private IEnumerator CoolDown()
        {
            // The coroutine belongs to this component, and disabling a component does not stop its
            // coroutines.
            _isOnCooldown = true;
            yield return new WaitForSeconds(_cooldown);
            _isOnCooldown = false;
        }


        public void SetInput(Vector3 v) => _inputVector = v;

        public void StartCooldown() => StartCoroutine(CoolDown());
    }
}
