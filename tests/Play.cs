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
            Run("wait 2", $"press {pads[0]} UISubmit");
            while (Engine.ActiveScene != Scenes.Level) Engine.Frame();
            LevelStart = Time.time;
            Run($"release {pads[0]} UISubmit", "wait 0.5");
        }

        public static float LevelStart;

        /// <summary>Runs the game until the level has been loaded that long.</summary>
        public static void Until(float secondsIntoLevel)
        {
            while (Time.time < LevelStart + secondsIntoLevel) Engine.Frame();
        }

        /// <summary>In the level once the round's countdown has let the players move.</summary>
        public static void Fight(params int[] pads)
        {
            Level(pads);
            Run("wait 4");
        }

        /// <summary>The character that stands behind the other: in the level they spawn in a line along z.</summary>
        public static (int back, int front) Lineup() => Character(0).transform.position.z < Character(1).transform.position.z ? (0, 1) : (1, 0);

        /// <summary>Steers the stick toward a point on the ground until the character stands there.</summary>
        public static void WalkTo(int pad, Vector3 target)
        {
            var mole = Character(pad).transform;
            for (int i = 0; i < 100; i++)
            {
                var way = target - mole.position;
                way.y = 0;
                if (way.magnitude < 0.3f || Character(pad).IsDead) break;
                Run($"stick {pad} {way.normalized.x} {way.normalized.z}", "wait 0.05");
            }
            Run($"stick {pad} 0 0", "wait 0.3");
        }

        /// <summary>A tap of the stick: the character turns to it.</summary>
        public static void Face(int pad, float x, float y) => Run($"stick {pad} {x} {y}", "wait 0.05", $"stick {pad} 0 0", "wait 0.3");

        /// <summary>The back mole charges the front one, which then walks into the death zone.</summary>
        public static void KillFront()
        {
            var (back, front) = Lineup();
            WalkTo(back, Character(front).transform.position - new Vector3(0, 0, 1.5f));
            Run($"press {back} Attack", "wait 0.6", $"release {back} Attack", "wait 1.2");
            WalkTo(front, new Vector3(8, 0, 0));
        }

        /// <summary>The score view's button, then the loading screen's prompt, then the round's countdown.</summary>
        public static void NextRound() => Run("click Next", "wait 2", "press 0 UISubmit", "wait 0.05", "release 0 UISubmit", "wait 4.6");

        public static void Tap(int pad, string action) => Run($"press {pad} {action}", "wait 0.05", $"release {pad} {action}");

        public static Controller.KinematicCharacterController Character(int id) =>
            Object.FindObjectsOfType<Controller.KinematicCharacterController>().First(c => c.ID == id);

        public static Transform Child(Component parent, string name) =>
            parent.GetComponentsInChildren<Transform>(true).First(t => t.gameObject.name == name);

        public static GameObject Find(string name) =>
            Resources.FindObjectsOfTypeAll<Transform>().First(t => t.gameObject.name == name).gameObject;
    }
}
