// Stand-in for Kinematic Character Controller's motor (a store asset, not served by any registry).
// Each fixed step it asks its ICharacterController for rotation and velocity, moves its capsule,
// pushes it out of the colliders it runs into (reporting them), and keeps its grounding status.
using System.Linq;
using UnityEngine;

namespace KinematicCharacterController
{
    public interface ICharacterController
    {
        void UpdateRotation(ref Quaternion currentRotation, float deltaTime);
        void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime);
        void BeforeCharacterUpdate(float deltaTime);
        void PostGroundingUpdate(float deltaTime);
        void AfterCharacterUpdate(float deltaTime);
        bool IsColliderValidForCollisions(Collider coll);
        void OnGroundHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport);
        void OnMovementHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport);
        void ProcessHitStabilityReport(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, Vector3 atCharacterPosition, Quaternion atCharacterRotation, ref HitStabilityReport hitStabilityReport);
        void OnDiscreteCollisionDetected(Collider hitCollider);
    }

    public struct HitStabilityReport
    {
        public bool IsStable;
    }

    public struct CharacterGroundingReport
    {
        public bool IsStableOnGround;
    }

    public struct KinematicCharacterMotorState
    {
        public bool MustUnground;
    }

    [RequireComponent(typeof(CapsuleCollider))]
    public class KinematicCharacterMotor : MonoBehaviour
    {
        public ICharacterController CharacterController;
        public CharacterGroundingReport GroundingStatus;
        public Vector3 BaseVelocity;

        bool _mustUnground;
        CapsuleCollider _capsule;

        void Awake() => _capsule = GetComponent<CapsuleCollider>();

        public KinematicCharacterMotorState GetState() => new KinematicCharacterMotorState { MustUnground = _mustUnground };
        /// <summary>
        /// ApplyState here copies only MustUnground and ignores bypassInterpolation. In Kinematic
        /// Character Controller, the state also holds position, rotation, velocity and grounding,
        /// and ApplyState restores them.
        /// </summary>
        public void ApplyState(KinematicCharacterMotorState state, bool bypassInterpolation = true) => _mustUnground = state.MustUnground;
        public void SetPosition(Vector3 position, bool bypassInterpolation = true) => transform.position = position;

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation, bool bypassInterpolation = true)
        {
            transform.position = position;
            transform.rotation = rotation;
        }

        void FixedUpdate()
        {
            var dt = Time.deltaTime;
            CharacterController.BeforeCharacterUpdate(dt);
            var rotation = transform.rotation;
            CharacterController.UpdateRotation(ref rotation, dt);
            transform.rotation = rotation;
            CharacterController.UpdateVelocity(ref BaseVelocity, dt);
            transform.position += BaseVelocity * dt;

            var grounded = Depenetrate(true);
            if (!grounded && !_mustUnground)
            {
                // Probes a little below: further while it stood on ground, to follow it down.
                var from = transform.position;
                transform.position += Vector3.down * (GroundingStatus.IsStableOnGround ? 0.1f : 0.02f);
                grounded = Depenetrate(false);
                if (!grounded) transform.position = from;
            }
            GroundingStatus.IsStableOnGround = grounded && !_mustUnground;
            _mustUnground = false;
            CharacterController.PostGroundingUpdate(dt);
            CharacterController.AfterCharacterUpdate(dt);
        }

        /// <summary>Pushes the capsule out of solid colliders; true when one of them is stable ground.</summary>
        bool Depenetrate(bool report)
        {
            var grounded = false;
            foreach (var other in Physics.Solid().Where(c => c.transform.root != transform && CharacterController.IsColliderValidForCollisions(c)).ToArray())
            {
                if (!Physics.Contact(_capsule.Shape, other.Shape, out var normal, out var depth) || depth <= 0) continue;
                transform.position += normal * depth;
                var hit = new HitStabilityReport { IsStable = normal.y > 0.7f };
                var point = transform.position - normal * _capsule.radius;
                if (hit.IsStable)
                {
                    grounded = true;
                    BaseVelocity.y = Mathf.Max(0, BaseVelocity.y);
                    if (report) CharacterController.OnGroundHit(other, normal, point, ref hit);
                }
                else
                {
                    BaseVelocity -= normal * Mathf.Min(0, Vector3.Dot(BaseVelocity, normal));
                    if (report) CharacterController.OnMovementHit(other, normal, point, ref hit);
                }
            }
            return grounded;
        }
    }
}
