using UnityEngine;

namespace KinematicCharacterController
{
	/// <summary>
	/// Holds the closest blocking overlap: its collider and the normal to push out along.
	/// </summary>
	public struct OverlapResult
	{
		public Vector3 Normal;        // Closest blocking overlap normal (raycast hit normal)
		public Collider Collider;     // Closest blocking overlap (raycast hit collider)

        public OverlapResult(Vector3 normal, Collider collider)
        {
			Normal = normal;
			Collider = collider;
        }
    }
}
