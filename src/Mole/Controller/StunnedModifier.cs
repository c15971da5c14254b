/*
 * Holds the character still in the Stunned state while enabled, shows a stun icon and counts the
 * time since enabling.
 */
using UnityEngine;

namespace Mole.Controller
{
    public class StunnedModifier : MonoBehaviour, IMovementModifier
    {
        public KinematicCharacterController Controller { get; set; }
        public Vector3 Value => Vector3.zero;

        /// <summary>
        /// True for the first _minStunnedTime seconds (1 by default); the component does not
        /// disable itself when this turns false.
        /// </summary>
        public bool IsStunned => _elapsedTime < _minStunnedTime;

        [SerializeField] private float _minStunnedTime = 1f;
        [SerializeField] private GameObject _stunIcon;

        private float _elapsedTime;


        private void OnEnable()
        {
            Controller?.AddModifier(this);
            Controller?.ChangeState(KinematicCharacterController.State.Stunned);

            _elapsedTime = 0f;

            if (_stunIcon)
            {
                _stunIcon.SetActive(true);
            }
        }

        private void OnDisable()
        {
            Controller?.RemoveModifier(this);
            if (_stunIcon)
            {
                _stunIcon.SetActive(false);
            }
        }

        private void Update()
        {
            _elapsedTime += Time.deltaTime;
        }
    }
}
