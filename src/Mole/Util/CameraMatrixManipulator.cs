/*
 * Blends the main camera's projection between a perspective and an orthographic matrix. Each
 * setter stores its value and, in play mode, rebuilds its matrix, re-blends and assigns the result
 * to the camera; Awake does this for both matrices. _matrixContribution sets the mix: 0 gives pure
 * perspective and 1 gives pure orthographic.
 */
using UnityEngine;

namespace Mole.Util
{
    public class CameraMatrixManipulator : MonoBehaviour
    {
        public float NearClippingPlane
        {
            get => _nearClippingPlane;

            set
            {
                _nearClippingPlane = value;

                if (Application.isPlaying)
                {
                    RecalculatePerspectiveMatrix();
                    LerpProjectionMatrix();
                    _main.projectionMatrix = _lerpedProjectionMatrix;
                }
            }
        }

        public float FarClippingPlane
        {
            get => _farClippingPlane;

            set
            {
                _farClippingPlane = value;

                if (Application.isPlaying)
                {
                    RecalculatePerspectiveMatrix();
                    LerpProjectionMatrix();
                    _main.projectionMatrix = _lerpedProjectionMatrix;
                }
            }
        }

        private float FOV
        {
            get => _fov;

            set
            {
                _fov = value;

                if (Application.isPlaying)
                {
                    RecalculatePerspectiveMatrix();
                    LerpProjectionMatrix();
                    _main.projectionMatrix = _lerpedProjectionMatrix;
                }
            }
        }

        public float Size
        {
            get => _size;

            set
            {
                _size = value;

                if (Application.isPlaying)
                {
                    RecalculateOrthoMatrix();
                    LerpProjectionMatrix();
                    _main.projectionMatrix = _lerpedProjectionMatrix;
                }
            }
        }

        /// <summary>
        /// Read only when the matrices are blended, which happens in Awake and in the setters.
        /// </summary>
        [SerializeField]
        [Range(0f, 1f)]
        private float _matrixContribution;

        private float _nearClippingPlane = 0.1f;
        private float _farClippingPlane = 5000f;
        private float _fov = 60f;
        private Matrix4x4 _perspectiveProjectionMatrix = Matrix4x4.identity;

        private float _size = 10f;
        private Matrix4x4 _orthoProjectionMatrix = Matrix4x4.identity;

        private Matrix4x4 _lerpedProjectionMatrix = Matrix4x4.identity;

        private Camera _main;


        private void Awake()
        {
            // Camera.main is looked up once, so the camera being changed is whichever was main at
            // Awake.
            _main = Camera.main;

            RecalculatePerspectiveMatrix();
            RecalculateOrthoMatrix();
            LerpProjectionMatrix();
            _main.projectionMatrix = _lerpedProjectionMatrix;
        }


        private void RecalculatePerspectiveMatrix()
        {
            _perspectiveProjectionMatrix = Matrix4x4.Perspective(_fov, _main.aspect, _nearClippingPlane, _farClippingPlane);
        }

        private void RecalculateOrthoMatrix()
        {
            var aspect = _main.aspect;
            // Half-height is _size and half-width is _size times aspect: size 10 at 16:9 spans x
            // from -17.78 to 17.78 and y from -10 to 10.
            _orthoProjectionMatrix = Matrix4x4.Ortho(-_size * aspect, _size * aspect, -_size, _size, _nearClippingPlane, _farClippingPlane);
        }

        private void LerpProjectionMatrix()
        {
            for (int i = 0; i < 16; i++)
            {
                // Lerps each of the 16 entries separately; at 0.25, every entry is three parts
                // perspective to one part orthographic.
                _lerpedProjectionMatrix[i] = Mathf.Lerp(_perspectiveProjectionMatrix[i], _orthoProjectionMatrix[i], _matrixContribution);
            }
        }
    }
}
