/*
 * These tests drive the game from the main menu through the lobby into the level, and back to the
 * menu, using typed commands issued through the Play helpers. They check the scene that is active,
 * which joystick each Rewired player owns, where characters stand and what the lobby and
 * loading-screen UI shows. The covered steps are joining, walking, the ready-zone countdown, the
 * held loading screen, the round countdown and the held pause. xUnit builds a new LobbyTests for
 * each Fact, so every test starts from its own Game.Start.
 */
using System.Linq;
using Example;
using Mole.Management;
using Mole.Util;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI.ProceduralImage;
using Xunit;

namespace Mole.Tests
{
    public class LobbyTests
    {
        public LobbyTests() => Game.Start();

        [Fact]
        public void PlayLoadsTheLobby()
        {
            // This is the same sequence Play.Lobby uses before any pad joins: a pause before the
            // Play button is clicked, then a short wait for the scene change to land.
            Play.Run("wait 2.2", "click Play", "wait 0.1");
            Assert.Equal(Scenes.Lobby, Engine.ActiveScene);
        }

        [Fact]
        public void JoiningGivesTheJoystickToTheNextPlayerAndSpawnsItsCharacter()
        {
            // Only pad 2 joins here, so it becomes player 0. Its joystick must move from the
            // system player to player 0, and that player's character must stand on one of the
            // spawn points.
            Play.Lobby(2);
            var player0 = ReInput.players.GetPlayer(0);
            Assert.True(player0.isPlaying);
            Assert.Same(ReInput.controllers.Joysticks[2], player0.controllers.Joysticks.Single());
            Assert.DoesNotContain(ReInput.controllers.Joysticks[2], ReInput.players.GetSystemPlayer().controllers.Joysticks);
            var spawns = Object.FindObjectsOfType<Mole.Gameplay.SpawnPoint>().Select(s => s.transform.position);
            Assert.Contains(Play.Character(0).transform.position, spawns);

            // Pad 0 joins second and becomes player 1. The player ID follows the order of joining,
            // not the pad number.
            Play.Run("press 0 RegisterPlayer", "wait 0.05");
            Assert.Same(ReInput.controllers.Joysticks[0], ReInput.players.GetPlayer(1).controllers.Joysticks.Single());
            Assert.Equal(2, Object.FindObjectsOfType<Mole.Controller.KinematicCharacterController>().Length);

            // With every point on cooldown the next player still gets a character.
            foreach (var point in Object.FindObjectsOfType<Mole.Gameplay.SpawnPoint>()) point.Spawn(Assets.Hammer);
            // Pad 1 becomes the third player, and a third character must appear even though no
            // spawn point is free.
            Play.Run("press 1 RegisterPlayer", "wait 0.05");
            Assert.Equal(3, Object.FindObjectsOfType<Mole.Controller.KinematicCharacterController>().Length);
        }

        [Fact]
        public void WalkingFollowsTheStickTurnsStopsAndFallsOffTheGround()
        {
            Play.Lobby(1);
            var mole = Play.Character(0).transform;
            var start = mole.position;
            // "stick pad x y" maps x to world x and y to world z, so a full right stick walks
            // along +x. After one second the mole must have moved 4.5 to 5 units and turned to
            // face +x.
            Play.Run("stick 1 1 0", "wait 1");
            Assert.InRange(mole.position.x - start.x, 4.5f, 5f);
            Assert.True(Vector3.Angle(mole.forward, Vector3.right) < 1);
            // The first half second of centred stick lets the mole come to rest. It must then move
            // less than 0.01 over the next half second while staying at height 0.
            Play.Run("stick 1 0 0", "wait 0.5");
            var stopped = mole.position;
            Play.Run("wait 0.5");
            Assert.True(Vector3.Distance(stopped, mole.position) < 0.01f);
            Assert.Equal(0, mole.position.y, 2);

            // Five seconds of full left stick carries the mole off the ground's edge, and it drops
            // below -1.
            Play.Run("stick 1 -1 0", "wait 5");
            Assert.True(mole.position.y < -1);
            // Off the ground it falls with gravity: each fifth of a second drops g * 0.2² more than the last.
            var heights = new float[3];
            for (int i = 0; i < 3; i++) { heights[i] = mole.position.y; Play.Run("wait 0.2"); }
            // Under constant gravity, samples taken 0.2 s apart differ in their drops by g·dt² =
            // 9.81 × 0.04 ≈ 0.39, checked to two decimals.
            Assert.Equal(9.81f * 0.04f, heights[1] - heights[2] - (heights[0] - heights[1]), 2);
        }

        [Fact]
        public void EveryoneInTheZoneStartsTheCountdownAndLeavingCancelsIt()
        {
            // Pads 0 and 1 join as players 0 and 1. Player 0 walks alone into the zone (+z), and
            // the countdown stays hidden while player 1 is outside.
            Play.Lobby(0, 1);
            Play.Run("stick 0 0 1", "wait 1", "stick 0 0 0");
            var countdown = Play.Find("Countdown");
            Assert.False(countdown.activeSelf);
            // Once both players stand in the zone, the Information panel shows.
            Play.Run("stick 1 0 1", "wait 1", "stick 1 0 0", "wait 0.1");
            Assert.True(Play.Find("Information").activeSelf);
            Play.Run("wait 1");
            // The timer is reset to 3 (see below). About a second after both players are in, it
            // sits between 1 and 2, and the countdown text begins with "1".
            Assert.Equal("1", countdown.GetComponent<TMP_Text>().text.Substring(0, 1));
            Assert.InRange(Assets.LobbyTimer.Value, 1f, 2f);

            // Player 1 walking back out (-z) for a second hides the countdown and puts the timer
            // back to exactly 3.
            Play.Run("stick 1 0 -1", "wait 1");
            Assert.False(countdown.activeSelf);
            Assert.Equal(3, Assets.LobbyTimer.Value);
        }

        [Fact]
        public void TheMatchStartsAndTheLevelLoadsBehindTheLoadingScreen()
        {
            // Pads 0 and 3 join as players 0 and 1. Play.Ready's 3.1 s wait outlasts the 3 s
            // timer, so the match starts with both players on zero points.
            Play.Ready(0, 3);
            Assert.Equal(new[] { 0, 1 }, ScoreManagement.Instance.PlayerScores.Keys.OrderBy(k => k));
            Assert.All(ScoreManagement.Instance.PlayerScores.Values, v => Assert.Equal(0, v));
            Assert.Equal(0, ReInput.players.GetPlayer(0).GetAxis(RewiredConsts.Action.MoveForward), 3);
            Assert.True(Play.Find("LoadingScreen").activeSelf);
            Assert.Equal("Level1Preview", Play.Find("Background").GetComponent<UnityEngine.UI.Image>().sprite.name);

            // Two seconds later the bar is full and the button prompt shows, yet the Lobby scene
            // stays active until the prompt is answered.
            Play.Run("wait 2");
            Assert.Equal(1, Play.Find("LoadingBar").GetComponent<ProceduralImage>().fillAmount);
            Assert.True(Play.Find("ButtonPrompt").activeSelf);
            Assert.Equal(Scenes.Lobby, Engine.ActiveScene);

            // Pad 3, the second joined player, answers the prompt. The level loads, the loading
            // screen closes and one character spawns per player.
            Play.Run("press 3 UISubmit", "wait 0.1");
            Assert.Equal(Scenes.Level, Engine.ActiveScene);
            Assert.False(Play.Find("LoadingScreen").activeSelf);
            Assert.Equal(2, Object.FindObjectsOfType<Mole.Controller.KinematicCharacterController>().Length);
        }

        [Fact]
        public void TheRoundCountdownHoldsThePlayersUntilItEnds()
        {
            // Play.Level returns 0.5 s after the level scene became active.
            Play.Level(0);
            var mole = Play.Character(0).transform;
            var start = mole.position;
            var text = Play.Find("RoundCountdown").GetComponent<TMP_Text>();
            // At 1.5 s into the level the countdown reads "2", and the mole has not moved although
            // the stick is held right.
            Play.Run("stick 0 1 0", "wait 1");
            Assert.Equal("2", text.text);
            Assert.Equal(start, mole.position);
            // At 3.5 s the text reads "Start" and the mole is still in place. By 4.5 s, with the
            // stick still held, it has moved more than 2 units along +x.
            Play.Run("wait 2");
            Assert.Equal("Start", text.text);
            Assert.Equal(start, mole.position);
            Play.Run("wait 1");
            Assert.True(mole.position.x - start.x > 2);
        }

        [Fact]
        public void HoldingPauseReturnsToTheMenu()
        {
            Play.Lobby(0);
            // Holding Pause for 1.5 s and letting go does nothing. A new hold then stays in the
            // lobby at 1.9 s and reaches the menu by 2.1 s. Had the first hold carried over, 1.5 +
            // 1.9 = 3.4 s would already have been enough, so releasing resets the hold.
            Play.Run("press 0 Pause", "wait 1.5", "release 0 Pause", "wait 1");
            Assert.Equal(Scenes.Lobby, Engine.ActiveScene);
            Play.Run("press 0 Pause", "wait 1.9");
            Assert.Equal(Scenes.Lobby, Engine.ActiveScene);
            Play.Run("wait 0.2");
            Assert.Equal(Scenes.MainMenu, Engine.ActiveScene);
        }
    }
}
