/*
 * On enable, adds every joystick to Rewired's system player and sets isPlaying to false on every
 * player in Players.
 */
using UnityEngine;
using Rewired;

namespace Mole.Util
{
    public class AssignAllJoysticksToSystemPlayer : MonoBehaviour
    {
        private void OnEnable()
        {
            var systemPlayer = ReInput.players.GetSystemPlayer();
            foreach (var j in ReInput.controllers.Joysticks)
            {
                systemPlayer.controllers.AddController(j, true);
            }

            foreach (var p in ReInput.players.Players)
            {
                p.isPlaying = false;
            }
        }
    }
}
