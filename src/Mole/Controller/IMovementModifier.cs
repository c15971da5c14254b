using UnityEngine;

namespace Mole.Controller
{
    /// <summary>
    /// A velocity that KinematicCharacterController adds up with the others while the modifier is
    /// registered with it.
    /// </summary>
    public interface IMovementModifier
    {
        KinematicCharacterController Controller { get; set; }
        Vector3 Value { get; }
    }
}
