using System.Collections.Generic;
using UnityEngine;

namespace Mole.Util
{
    using Mole.Controller;
    public static class Extensions
    {
        /// <summary>
        /// Get a component in the game object or its children and return a bool if non null.
        /// </summary>
        /// <typeparam name="T">Type of the component</typeparam>
        /// <param name="mb">MonoBehaviour or component requesting component</param>
        /// <param name="component">The found component</param>
        /// <param name="includeInactive">Include objects that aren't active</param>
        /// <returns>True if a component was found</returns>
        public static bool TryGetComponentInChildren<T>(this Component mb, out T component,
            bool includeInactive = false) where T : Component
        {
            component = mb.GetComponentInChildren<T>(includeInactive);
            return component != null;
        }

        /// <summary>
        /// Get a component in the game object or its parents and return a bool if non null.
        /// </summary>
        /// <typeparam name="T">Type of the component</typeparam>
        /// <param name="mb">MonoBehaviour or component requesting component</param>
        /// <param name="component">The found component</param>
        /// <param name="includeInactive">Include objects that aren't active</param>
        /// <returns>True if a component was found</returns>
        public static bool TryGetComponentInParent<T>(this Component mb, out T component,
            bool includeInactive = false) where T : Component
        {
            component = mb.GetComponentInParent<T>(includeInactive);
            return component != null;
        }

        /// <summary>
        /// Same search as FindNearestPlayer, returning every player in the cone instead of the
        /// closest one.
        /// </summary>
        public static Transform[] FindAllPlayersInVisionCone(this Transform transform, float maxDistance, float fieldOfView, List<KinematicCharacterController.State> excludeStates = null)
        {
            FindNearestPlayer(transform, maxDistance, fieldOfView, out Transform[] targetsInVisionCone, excludeStates);
            
            return targetsInVisionCone;
        }

        /// <summary>
        /// Find the closest player within the giving angle, fieldOfView.
        /// </summary>
        /// <param name="excludeStates">The playables with these states, won't be counted for the search method</param>
        /// <returns>The transform of the player closest to the transform origin</returns>
        public static Transform FindNearestPlayer(this Transform transform, float maxDistance, float fieldOfView, List<KinematicCharacterController.State> excludeStates = null)
        {
            return FindNearestPlayer(transform, maxDistance, fieldOfView, out Transform[] targetsInVisionCone, excludeStates);
        }

        /// <summary>
        /// fieldOfView is compared against the angle from forward, so it acts as a half-angle: 45
        /// gives a 90 degree wide cone.
        /// </summary>
        public static Transform FindNearestPlayer(this Transform transform, float maxDistance, float fieldOfView, out Transform[] targetsInVisionCone, List<KinematicCharacterController.State> excludeStates = null)
        {
            // Every collider in range is checked, so a player with several colliders can appear
            // more than once in the result.
            Collider[] hits = Physics.OverlapSphere(transform.position, maxDistance);
            float minDistance = float.PositiveInfinity;
            Transform target = null;
            List<Transform> targetTransforms = new List<Transform>();

            // Get closest target
            foreach (Collider hit in hits)
            {
                // Skips the searcher's own object, but only when the collider sits on that exact
                // GameObject, not on a child.
                if (hit.gameObject.CompareTag("Player") && hit.gameObject != transform.gameObject)
                {
                    
                    // A player collider without a KinematicCharacterController on the same object
                    // is never excluded, whatever its state.
                    if (excludeStates is not null && hit.TryGetComponent(out KinematicCharacterController player))
                    {
                        if (excludeStates.Contains(player.CurrentState))
                        {
                            continue;
                        }
                    }        

                    // Distance is measured to the collider's transform, which may differ from the
                    // character root.
                    float distance = Vector3.Distance(transform.position, hit.transform.position);

                    // Check if target is in vision cone
                    if (Vector3.Angle(hit.transform.position - transform.position, transform.forward) < fieldOfView)
                    {
                        targetTransforms.Add(hit.transform);

                        if (distance < minDistance)
                        {
                            minDistance = distance;
                            target = hit.transform;
                        }
                    }
                }
            }

            targetsInVisionCone = targetTransforms.ToArray();

            // Null when nothing qualifies; targetsInVisionCone is then an empty array, never null.
            return target;
        }
    }
}
