/*
 * These tests cover rounds and the match in the level with two players already past the round
 * countdown. They check spawn colours, the camera target group, the hammer count, minecarts, the
 * end of a round, scoring, the score and win views, and the respawn handler. Most tests act
 * through the Play helpers and check the results. The scoring test instead raises PlayerKilledBy
 * directly, and the respawn test builds its own handler object.
 */
using System.IO;
using System.Linq;
using Cinemachine;
using Example;
using Mole.Gameplay;
using Mole.LevelElements;
using Mole.Management;
using Mole.PlayTestUtils;
using Rewired;
using TMPro;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Mole.Tests
{
    /// <summary>Rounds and the match in the level, with two players.</summary>
    public class RoundTests
    {
        public RoundTests()
        {
            Game.Start();
            Play.Fight(0, 1);
        }

        /// <summary>
        /// Collects the targets of the scene's CinemachineTargetGroup, which the group checks below
        /// compare against.
        /// </summary>
        static Transform[] Group() => Object.FindObjectOfType<CinemachineTargetGroup>().m_Targets.Select(t => t.target).ToArray();

        [Fact]
        public void PlayersSpawnInTheirColoursAndLeaveTheGroupWhenDestroyed()
        {
            var spawns = Object.FindObjectsOfType<SpawnPoint>().Select(s => s.transform.position).ToArray();
            foreach (var id in new[] { 0, 1 })
            {
                var mole = Play.Character(id);
                // The mole's height is zeroed before the comparison, so only its x and z must
                // match a spawn point.
                Assert.Contains(mole.transform.position - new Vector3(0, mole.transform.position.y, 0), spawns);
                // Assert.Same checks identity: the renderer must hold the very material from
                // Assets.PlayerMaterials, not a copy.
                Assert.Same(Assets.PlayerMaterials[id], mole.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial);
                Assert.Equal(Assets.PlayerMaterials[id].color, mole.GetComponent<Outline>().OutlineColor);
                Assert.Contains(mole.transform, Group());
            }
            var falling = Play.Character(1);
            Play.Run("stick 1 1 0", "wait 6");
            // Unity's overloaded == reports a destroyed object as null. After the player walks off
            // the edge, the group must hold no null target.
            Assert.True(falling == null);
            Assert.DoesNotContain(null, Group());
        }

        [Fact]
        public void TheLevelKeepsItsNumberOfHammers()
        {
            var hammers = Object.FindObjectsOfType<Throwable>();
            Assert.Equal(3, hammers.Length);
            // Two of the three hammers stand at x = ±10, z = 10. Destroying one is followed within
            // 0.05 s by a replacement, bringing the count back to 3.
            Assert.Equal(2, hammers.Count(h => Mathf.Abs(h.transform.position.x) == 10 && h.transform.position.z == 10));
            Object.Destroy(hammers[0].gameObject);
            Play.Run("wait 0.05");
            Assert.Equal(3, Object.FindObjectsOfType<Throwable>().Length);
        }

        [Fact]
        public void MinecartsComeAfterTenSecondsAlongTheirDirectionAndPushPlayers()
        {
            Play.WalkTo(0, new Vector3(-6, 0, 5));
            // No cart exists at 9.95 s into the level, and one exists by 10.02 s.
            Play.Until(9.95f);
            Assert.Empty(Object.FindObjectsOfType<Minecart>());
            Play.Until(10.02f);
            var cart = Object.FindObjectOfType<Minecart>().transform;
            var from = cart.position;
            Play.Run("wait 0.5");
            // Its speed along +x must be 4 to 6 units a second, and its z stays the same.
            Assert.InRange((cart.position.x - from.x) / 0.5f, 4, 6);
            Assert.Equal(from.z, cart.position.z);
            Play.Run("wait 1.5");
            // 1.5 s later the cart has reached player 0 near (-6, 0, 5). The player is pushed
            // along +x and stunned.
            Assert.True(Play.Character(0).GetComponent<Controller.ForceReceiver>().Value.x > 1);
            Assert.Equal(Controller.KinematicCharacterController.State.Stunned, Play.Character(0).CurrentState);
        }

        [Fact]
        public void TheLastPlayerStandingEndsTheRoundAndIsTakenToTheWinnersSpot()
        {
            var roundOver = false;
            Assets.RoundOver.Event.Register(() => roundOver = true);
            var (back, front) = Play.Lineup();
            Play.KillFront();
            var winner = Play.Character(back).transform;
            Assert.True(roundOver);
            // Right after the kill, the winner stands above y 9000 and is outside the camera
            // group, and the round-over camera has replaced the playing camera.
            Assert.True(winner.position.y > 9000);
            Assert.DoesNotContain(winner, Group());
            Assert.True(Play.Find("RoundOverCamera").activeSelf);
            Assert.False(Play.Find("PlayingCamera").activeSelf);
            Play.Run($"stick {back} 1 0", "wait 0.3");
            // The winner's stick no longer reaches MoveRight. By now the winner stands at
            // WinnerSpot and is back in the group.
            Assert.Equal(0, ReInput.players.GetPlayer(back).GetAxis(RewiredConsts.Action.MoveRight));
            Assert.Equal(Play.Find("WinnerSpot").transform.position, winner.position);
            Assert.Contains(winner, Group());
        }

        [Fact]
        public void KillsScorePointsAndTheMatchEndsAtThePointsToWin()
        {
            var log = new StringWriter();
            // Console output is captured so the match-over line can be checked at the end.
            System.Console.SetOut(log);
            var winner = -1;
            Assets.MatchOver.Event.Register(id => winner = id);
            var scores = ScoreManagement.Instance.PlayerScores;
            // Kill raises the event directly. The trace: (1, 0) gives player 0 one point. Two
            // deaths of player 0 with no killer bring it to 0, not -1, so a score does not drop
            // below zero. Two more kills make 2 with no winner yet, and the third makes 3 and ends
            // the match for player 0.
            void Kill(int victim, int killer) => Assets.PlayerKilledBy.Event.Raise(new IntPair { Item1 = victim, Item2 = killer });
            Kill(1, 0);
            Assert.Equal(1, scores[0]);
            Kill(0, -1);
            Kill(0, -1);
            Assert.Equal(0, scores[0]);
            Kill(1, 0);
            Kill(1, 0);
            Assert.Equal(-1, winner);
            Kill(1, 0);
            Assert.Equal(0, winner);
            Assert.Equal(3, scores[0]);
            Assert.Contains("Match ends with Player0 as the winner!", log.ToString());
        }

        [Fact]
        public void TheScoreViewShowsEachRoundAndTheWinViewTheMatch()
        {
            var (back, front) = Play.Lineup();
            Play.KillFront();
            Play.Run("wait 1.2");
            Assert.True(Play.Find("ScoreView").activeSelf);
            var items = Object.FindObjectsOfType<ScoreViewItem>();
            Assert.Equal(2, items.Length);
            var bars = items.ToDictionary(i => i.GetComponentInChildren<TMP_Text>().text, i => Play.Child(i, "Progress").GetComponent<Image>().fillAmount);
            // After one kill the killer's bar is filled to 1/3, which fits three points to win,
            // and the victim's bar stays empty.
            Assert.Equal(1 / 3f, bars[$"Player{back}"], 2);
            Assert.Equal(0, bars[$"Player{front}"]);

            // Play.KillFront picks the back and front players anew each round, and rounds continue
            // until the WinView opens.
            while (!Play.Find("WinView").activeSelf)
            {
                Play.NextRound();
                Play.KillFront();
            }
            Assert.False(Play.Find("ScoreView").activeSelf);
            // Exactly one player holds 3 points. Its name is shown in its material colour, and the
            // Lobby button returns to the lobby.
            var champion = ScoreManagement.Instance.PlayerScores.Single(s => s.Value == 3).Key;
            var name = Play.Find("WinnerName").GetComponent<TMP_Text>();
            Assert.Equal($"Player{champion}", name.text);
            Assert.Equal(Assets.PlayerMaterials[champion].color, name.color);
            Play.Run("click Lobby", "wait 0.1");
            Assert.Equal(Scenes.Lobby, Engine.ActiveScene);
        }

        [Fact]
        public void ARespawnHandlerSpawnsTheKilledPlayerAgainAtOnceOrAfterItsDelay()
        {
            foreach (var delay in new uint[] { 0, 1 })
            {
                // The handler object is created inactive, its fields are set, and only then is it
                // activated.
                var handler = Game.Make("Respawn", default, null, false);
                handler.Add<RespawnHandler>("_delayInSeconds", delay, "_playerKilledBy", Assets.PlayerKilledBy, "_respawnPlayerEvent", Assets.SpawnPlayer);
                handler.SetActive(true);
                var before = Object.FindObjectsOfType<Controller.KinematicCharacterController>().Length;
                // Player 1 dies with no killer. A delay of 0 respawns it before the 0.9 s check,
                // and a delay of 1 only after it. Both have respawned by 1.1 s.
                Assets.PlayerKilledBy.Event.Raise(new IntPair { Item1 = 1, Item2 = -1 });
                Play.Run("wait 0.9");
                Assert.Equal(before + (delay == 0 ? 1 : 0), Object.FindObjectsOfType<Controller.KinematicCharacterController>().Length);
                Play.Run("wait 0.2");
                Assert.Equal(before + 1, Object.FindObjectsOfType<Controller.KinematicCharacterController>().Length);
                // The handler is destroyed and a frame passes, so it cannot respawn anyone in the
                // next pass.
                Object.Destroy(handler);
                Play.Run("wait 0.05");
            }
        }
    }
}
