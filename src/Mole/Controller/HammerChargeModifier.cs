/*
 * Charges a ground slam. While enabled it enters the Charging state, lets the player creep at
 * _movementSpeed and grows an area indicator as the charge builds. Release pushes other players in
 * the sphere upward, with radius and strength scaled by charge. Update calls Release itself and
 * disables the component once the charge is held too long.
 */
using UnityEngine;

namespace Mole.Controller
{
    public class HammerChargeModifier : MonoBehaviour, IMovementModifier
    {
        public KinematicCharacterController Controller { get; set; }
        public Vector3 Value => _movementSpeed * _inputVector;

        [SerializeField] private GameObject _indicator;
        [SerializeField] private float _movementSpeed = 1f;
        [SerializeField] private float _initialRadius = 0.5f;
        [SerializeField] private float _maxRadius = 3f;
        [SerializeField] private float _minChargeTime = 0.15f;
        [SerializeField] private float _maxChargeTime = 1f;
        [SerializeField] private float _maxWaitTimeAfterFullCharge = 0.33f;
        [SerializeField] private float _minStrength = 12f;
        [SerializeField] private float _maxStrength = 16f;
        [SerializeField] private LayerMask _layerMask = ~0;

        private Vector3 _inputVector;
        private float _radius;
        private float _chargeTimer;
        private float _strength;

        private Vector3 _initialIndicatorScale;


        private void Awake()
        {
            if (_indicator)
            {
                _indicator.SetActive(false);
                _initialIndicatorScale = _indicator.transform.localScale;
            }
        }


        private void OnEnable()
        {
            Controller?.AddModifier(this);
            Controller?.ChangeState(KinematicCharacterController.State.Charging);

            _chargeTimer = 0f;
            _radius = _initialRadius;
            _strength = _minStrength;

            if (_indicator)
            {
                UpdateIndicatorScale();
                _indicator.SetActive(true);
            }
        }


        private void OnDisable()
        {
            if (_indicator)
            {
                _indicator.SetActive(false);
            }
            Controller?.RemoveModifier(this);
        }


        private void Update()
        {
            _chargeTimer += Time.deltaTime;

            // Releases automatically at _maxChargeTime plus the grace period, which is 1.33 s by
            // default.
            if (_chargeTimer >= _maxChargeTime + _maxWaitTimeAfterFullCharge)
            {
                Release();
                enabled = false;
            }
            else if (_chargeTimer >= _minChargeTime)
            {
                // Before _minChargeTime the radius stays at its initial value. After that it
                // grows; for example, at 0.575 s the progress is (0.575 - 0.15) / 0.85 = 0.5,
                // giving a radius of 1.75.
                _radius = Mathf.Lerp(_initialRadius, _maxRadius, GetChargeProgress01());

                if (_indicator)
                {
                    UpdateIndicatorScale();
                }
            }
        }


        public void Release()
        {
            // A tap shorter than _minChargeTime releases with no effect.
            if (_chargeTimer >= _minChargeTime)
            {
                // Uses the same progress as the radius, so at 0.5 the strength is 14.
                _strength = Mathf.Lerp(_minStrength, _maxStrength, GetChargeProgress01());

                foreach (var c in Physics.OverlapSphere(Controller.transform.position, _radius, _layerMask))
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
        }


        public void SetInput(Vector3 v) => _inputVector = v;


        /// <summary>
        /// Progress is 0 at _minChargeTime and 1 at _maxChargeTime, clamped outside that range. The
        /// two times must differ for the division to have a finite result.
        /// </summary>
        private float GetChargeProgress01() => Mathf.Clamp01((_chargeTimer - _minChargeTime) / (_maxChargeTime - _minChargeTime));


        private void UpdateIndicatorScale()
        {
            // Turns the radius into a diameter on x and z while y keeps its original scale; a
            // radius of 1.75 gives 3.5 times the initial width.
            var newScale = _initialIndicatorScale * _radius * 2;
            newScale.y = _initialIndicatorScale.y;
            _indicator.transform.localScale = newScale;
        }
    }
}
