/*
 * Turns the stun icon every frame relative to the main camera. Each axis copies the camera's euler
 * angle unless its _useCam flag is set. A set flag forces X and Y to 0 and makes Z spin by
 * _zRotationSpeed degrees per second, so 360 gives one turn per second.
 */
using UnityEngine;

namespace Mole.Gameplay
{
    public class StunIcon : MonoBehaviour
    {
        [SerializeField] private bool _useCamX = true;
        [SerializeField] private bool _useCamY = false;
        [SerializeField] private bool _useCamZ = true;
        [SerializeField] private float _zRotationSpeed = 360;
        private Transform _cameraTransform;

        private void Awake() {
            // Camera.main is read once, so the icon follows the camera found at Awake.
            _cameraTransform = Camera.main.transform;
        }

        private void Update() {
            if(gameObject.activeSelf) {
                var camRotation = _cameraTransform.rotation.eulerAngles;
                transform.rotation = Quaternion.Euler(
                    _useCamX ? 0 : camRotation.x,
                    _useCamY ? 0 : camRotation.y,
                    _useCamZ ? transform.rotation.eulerAngles.z + _zRotationSpeed * Time.deltaTime : camRotation.z);
            }
        }
    }
}
