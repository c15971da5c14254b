/*
 * Drives a leap that ends in an area hit. Enabling enters the Leaping state and resets the leap.
 * The first SetInput fixes the direction and the impact point. Update fades the impact indicator
 * in, then once at the end of the leap stops movement and pushes other players upward.
 * IsLeapComplete adds a short recovery after the hit. The indicator is detached into world space
 * during the leap, and OnDisable parents it back and hides it.
 */
using System.Collections;
using UnityEngine;
using Mole.Util;

namespace Mole.Controller
{
    public class HammerLeapModifier : MonoBehaviour, IMovementModifier
    {
        public KinematicCharacterController Controller { get; set; }
        public Vector3 Value => _movementSpeed * _inputVector;

        /// <summary>
        /// With the defaults this is 0.125 + 0.05 = 0.175 s after enabling.
        /// </summary>
        public bool IsLeapComplete => _timer >= _leapDuration + _recoverDuration;
        public bool IsLeapOnCooldown => _isOnCooldown;

        [SerializeField] private float _movementSpeed = 8f;
        [SerializeField] private float _leapDuration = 0.125f;
        [SerializeField] private float _recoverDuration = 0.05f;

        [SerializeField] private float _impactRadius = 1f;
        [SerializeField] private float _impactOffsetForward = 3f;
        [SerializeField] private float _strength = 16f;
        [SerializeField] private float _cooldown = 2.5f;
        [SerializeField] private LayerMask _layerMask = ~0;

        [Header("Indicator")]

        [SerializeField] private Transform _indicator;
        [SerializeField] private bool _fadeIndicatorAlpha = true;
        [SerializeField] private float _initialIndicatorAlpha;
        [SerializeField] private float _finalIndicatorAlpha = 1f;

        private Vector3 _inputVector;
        private Vector3 _centerOfImpact;
        private Vector3 _initialIndicatorPositionLocal;

        private float _timer;

        private bool _isRecovering;
        private bool _isOnCooldown;

        /// <summary>
        /// Set only when the controller has a skinned mesh and the indicator has a MeshRenderer;
        /// without it, Update skips the fade.
        /// </summary>
        private Renderer _indicatorRenderer;


        private void Awake()
        {
            if (_indicator)
            {
                _initialIndicatorPositionLocal = _indicator.localPosition;
                // Sized as a diameter on x and y (2 units for the default radius of 1), with z
                // left at 1.
                _indicator.localScale = new Vector3(_impactRadius * 2, _impactRadius * 2, 1);

                if (Controller.TryGetComponentInChildren(out SkinnedMeshRenderer res, false) &&
                    _indicator.TryGetComponent(out MeshRenderer r))
                {
                    var c = res.material.color;
                    _indicatorRenderer = r;
                    // Copies the character's colour, starting at the final alpha when fading is
                    // off.
                    _indicatorRenderer.material.color = new Color(c.r, c.g, c.b, _fadeIndicatorAlpha ? _initialIndicatorAlpha : _finalIndicatorAlpha);
                }
            }
        }

        private void Start()
        {
            if (_indicator && Controller.TryGetComponentInChildren(out SkinnedMeshRenderer res, false))
            {
                var c = res.material.color;
                _indicator.GetComponent<MeshRenderer>().material.color = new Color(c.r, c.g, c.b, _fadeIndicatorAlpha ? _initialIndicatorAlpha : _finalIndicatorAlpha);
            }
        }


        private void OnEnable()
        {
            Controller?.AddModifier(this);
            Controller?.ChangeState(KinematicCharacterController.State.Leaping);

            // Cleared so the next SetInput can choose a new direction.
            _inputVector = Vector3.zero;
            _centerOfImpact = Vector3.zero;

            _timer = 0f;

            _isRecovering = false;
            _isOnCooldown = false;
        }

        private void OnDisable()
        {
            if (_indicator)
            {
                _indicator.parent = Controller.transform;
                _indicator.localPosition = _initialIndicatorPositionLocal;
                _indicator.gameObject.SetActive(false);
            }

            Controller?.RemoveModifier(this);
        }


        private void Update()
        {
            _timer += Time.deltaTime;

            // Alpha follows the leap: halfway through, at 0.0625 s, it sits midway between the
            // initial and final alpha.
            if (_timer <= _leapDuration && _fadeIndicatorAlpha && _indicator && _indicatorRenderer)
            {
                float alpha = Mathf.Lerp(_initialIndicatorAlpha, _finalIndicatorAlpha, _timer / _leapDuration);
                var c = _indicatorRenderer.material.color;
                _indicatorRenderer.material.color = new Color(c.r, c.g, c.b, alpha);
            }

            // _isRecovering makes the hit fire only once per leap, and zeroing the input stops
            // movement during recovery.
            if (_timer >= _leapDuration && !_isRecovering)
            {
                _isRecovering = true;
                _inputVector = Vector3.zero;
                ApplyForceToEnemies();
            }
        }


        public void SetInput(Vector3 v)
        {
            // Locks in the direction: later inputs, and any input after the hit, are ignored.
            if (_inputVector == Vector3.zero && !_isRecovering)
            {
                if (v != Vector3.zero)
                {
                    _inputVector = v;
                }
                else
                {
                    // With no input, the leap follows the way the character faces, flattened onto
                    // the ground plane.
                    _inputVector = Controller.transform.forward;
                    _inputVector.y = 0f;
                }
                CalculateLeapDestination();
            }
        }

        public void StartCooldown() => StartCoroutine(CoolDown());


        private void CalculateLeapDestination()
        {
            // Target = indicator position (the character's without one) + distance travelled
            // (8 * 0.125 = 1 by default) + 3 extra forward; with a unit direction that is 4 units ahead.
            _centerOfImpact = (_indicator ? _indicator.position : Controller.transform.position) + (_inputVector * _movementSpeed * _leapDuration) + _inputVector * _impactOffsetForward;
            if (_indicator)
            {
                _indicator.gameObject.SetActive(true);
                _indicator.position = _centerOfImpact;
                // Unparented so the indicator stays at the impact point while the character moves.
                _indicator.parent = null;
            }
        }


        private void ApplyForceToEnemies()
        {
            // The sphere is centred on the point chosen at SetInput, not on where the character
            // actually ends up.
            foreach (var c in Physics.OverlapSphere(_centerOfImpact, _impactRadius, _layerMask))
            {
                var go = c.gameObject;

                if (go.CompareTag("Player") && go != Controller.gameObject)
                {
                    var otherController = go.GetComponent<KinematicCharacterController>();
                    if (otherController)
                    {
                        otherController.LastHitBy = Controller.ID;
                    }

                    var otherForceReceiver = go.GetComponentInChildren<ForceReceiver>();
                    if (otherForceReceiver)
                    {
                        otherForceReceiver.AddForce(_strength * Vector3.up);
                    }
                }
            }
        }


        private IEnumerator CoolDown()
        {
            // Runs on this component, so disabling the component does not stop it, though OnEnable
            // clears the flag.
            _isOnCooldown = true;
            yield return new WaitForSeconds(_cooldown);
            _isOnCooldown = false;
        }
    }
}
