using System.Linq;
using Example;
using UnityEngine;

namespace Mole.Tests
{
    /// <summary>Brings the game to a point through typed commands, as a player would.</summary>
    static class Play
    {
        public static void Run(params string[] commands)
        {
            foreach (var c in commands) Game.Run(c);
        }

        public static void Lobby(params int[] pads)
        {
            Run("wait 2.2", "click Play", "wait 0.1");
            foreach (var p in pads) Run($"press {p} RegisterPlayer", "wait 0.05", $"release {p} RegisterPlayer");
        }

        /// <summary>Joins, walks into the ready zone and lets the countdown run out.</summary>
        public static void Ready(params int[] pads)
        {
            Lobby(pads);
            foreach (var p in pads) Run($"stick {p} 0 1");
            Run("wait 1");
            foreach (var p in pads) Run($"stick {p} 0 0");
            Run("wait 3.1");
        }

        /// <summary>On to the level: the loading screen's prompt answered with UISubmit.</summary>
        public static void Level(params int[] pads)
        {
            Ready(pads);
            Run("wait 2", $"press {pads[0]} UISubmit", "wait 0.05", $"release {pads[0]} UISubmit", "wait 0.5");
        }

        /// <summary>In the level once the round's countdown has let the players move.</summary>
        public static void Fight(params int[] pads)
        {
            Level(pads);
            Run("wait 4");
        }

        public static Controller.KinematicCharacterController Character(int id) =>
            Object.FindObjectsOfType<Controller.KinematicCharacterController>().First(c => c.ID == id);

        public static GameObject Find(string name) =>
            Resources.FindObjectsOfTypeAll<Transform>().First(t => t.gameObject.name == name).gameObject;
    }
}
