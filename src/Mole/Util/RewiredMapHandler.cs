/*
 * Enables or disables the controller maps of one category for every Rewired player at once.
 */
using Rewired;

namespace Mole.Util
{
    public class RewiredMapHandler
    {
        public static void SetMapActive(bool active, int category)
        {
            foreach (Player player in ReInput.players.Players)
			{
				player.controllers.maps.SetMapsEnabled(active, category);
			}
        }
    }
}
