/*
 * These tests cover a character's moves in the level: digging, dashing, charging, leaping, stuns,
 * throwing and picking up hammers, and the death zone. Each test checks state, position, layer,
 * forces and who hit whom. The constructor starts a fresh game, brings pads 0 and 1 through the
 * round countdown and records which of the two spawned characters stands behind the other along z.
 * Every test then acts through those two indices and asserts on what the game does in response.
 */
using Example;
using Mole.Controller;
using Mole.Gameplay;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using Xunit;
using State = Mole.Controller.KinematicCharacterController.State;

namespace Mole.Tests
{
    /// <summary>Two players in the level with gameplay input on; pad N plays Player N.</summary>
    public class MoveTests
    {
        /// <summary>
        /// Player IDs from Play.Lineup, where _back has the lower z. Pad N steers player N, so each
        /// value serves both as a pad number and as a character ID.
        /// </summary>
        readonly int _back, _front;

        public MoveTests()
        {
            Game.Start();
            Play.Fight(0, 1);
            (_back, _front) = Play.Lineup();
        }

        /// <summary>
        /// Each read searches the scene anew through Play.Character, so no reference to a replaced
        /// character object is held.
        /// </summary>
        Controller.KinematicCharacterController Back => Play.Character(_back);
        Controller.KinematicCharacterController Front => Play.Character(_front);

        [Fact]
        public void DiggingBurrowsAimsTheDashLineAndCoolsDown()
        {
            // The Model child is looked up once and read again after each change of state.
            var model = Play.Child(Back, "Model");
            Play.Tap(_back, "Dig");
            Play.Run("wait 0.3");
            // 0.3 s after a tap of Dig, the character is Digging: its model has sunk to -0.15, its
            // layer is 8, and its dash line runs from its own position to the other player's.
            Assert.Equal(State.Digging, Back.CurrentState);
            Assert.Equal(-0.15f, model.localPosition.y, 3);
            Assert.Equal(8, Back.gameObject.layer);
            var line = Back.GetComponentInChildren<DashLine>();
            Assert.Equal(Back.transform.position, line.StartPosition);
            Assert.Equal(Front.transform.position, line.EndPosition);
            // Once the target is underground as well, the back player's dash line hides within
            // 0.05 s. The front player then taps Dig again.
            Play.Tap(_front, "Dig");
            Play.Run("wait 0.05");
            Assert.False(line.gameObject.activeSelf);
            Play.Tap(_front, "Dig");
            var start = Back.transform.position;
            Play.Run($"stick {_back} 1 0", "wait 0.5", $"stick {_back} 0 0");
            // While digging, half a second of full stick covers 2 to 2.5 units along +x.
            Assert.InRange(Back.transform.position.x - start.x, 2f, 2.5f);

            // A second Dig surfaces the character: the model returns to height 0, the layer to 0,
            // and the line stays hidden.
            Play.Tap(_back, "Dig");
            Play.Run("wait 0.3");
            Assert.Equal(State.Walking, Back.CurrentState);
            Assert.Equal(0, model.localPosition.y, 3);
            Assert.Equal(0, Back.gameObject.layer);
            Assert.False(line.gameObject.activeSelf);
            // An immediate third Dig is refused, because digging is on cooldown.
            Play.Tap(_back, "Dig");
            Assert.Equal(State.Walking, Back.CurrentState);

            // After 2.2 s the cooldown has passed and Dig works again. Left alone, the dig then
            // ends by itself within 2.5 s.
            Play.Run("wait 2.2");
            Play.Tap(_back, "Dig");
            Assert.Equal(State.Digging, Back.CurrentState);
            Play.Run("wait 2.5");
            Assert.Equal(State.Walking, Back.CurrentState);
        }

        [Fact]
        public void DashingKnocksTheTargetBackAndTakesItsHammer()
        {
            // Passing over (-2, 0, 0) and back picks up a hammer, as the throw test also shows for
            // the back player.
            var spot = Front.transform.position;
            Play.WalkTo(_front, new Vector3(-2, 0, 0));
            Play.WalkTo(_front, spot);
            Assert.True(Front.HasHammer);
            // The back player stands 2.5 units behind, faces +z, digs and dashes. Within 0.3 s the
            // target is stunned, pushed more than 0.3 along +z, marked as hit by the dasher, and
            // its hammer has changed hands.
            Play.WalkTo(_back, spot - new Vector3(0, 0, 2.5f));
            Play.Face(_back, 0, 1);
            Play.Tap(_back, "Dig");
            Play.Tap(_back, "Dash");
            Play.Run("wait 0.3");
            Assert.Equal(State.Stunned, Front.CurrentState);
            Assert.True(Front.transform.position.z > spot.z + 0.3f);
            Assert.Equal(_back, Front.LastHitBy);
            Assert.True(Back.HasHammer);
            Assert.False(Front.HasHammer);
        }

        [Fact]
        public void ADashThatNeverTouchesItsTargetEndsOnTime()
        {
            // The front player is placed near the left edge (x = -14.2). The back player stands
            // 3.2 units right of it and 1.5 behind, facing -x.
            Play.WalkTo(_front, new Vector3(-14.2f, 0, Front.transform.position.z));
            Play.WalkTo(_back, Front.transform.position + new Vector3(3.2f, 0, -1.5f));
            Play.Face(_back, -1, 0);
            Play.Tap(_back, "Dig");
            // The target falls off the ground, out of the dasher's reach.
            Play.Run($"stick {_front} -1 0");
            while (Front.transform.position.y > -0.1f) Engine.Frame();
            Play.Run($"stick {_front} 0 0");
            while (Front.transform.position.y > -2.5f) Engine.Frame();
            // The dash aims at a target that has already dropped below -2.5. It still has to end
            // within 0.15 s, leaving the dasher Walking.
            Play.Tap(_back, "Dash");
            Play.Run("wait 0.15");
            Assert.Equal(State.Walking, Back.CurrentState);
        }

        [Fact]
        public void WithNoTargetInViewDashAndThrowGoAlongTheStickAndForward()
        {
            var spot = Back.transform.position;
            Play.WalkTo(_back, new Vector3(-2, 0, 0));
            Play.WalkTo(_back, spot);
            // The back player faces -z, away from the front player, which stands at higher z. The
            // thrown hammer must then travel more than 3 units along -z within 1.5 s.
            Play.Face(_back, 0, -1);
            Play.Tap(_back, "Interact");
            Play.Run("wait 1.5");
            Assert.True(Object.FindObjectOfType<Throwable>().transform.position.z < spot.z - 3);

            // With the stick held at +x during the dash, the dasher goes along the stick more than
            // 2 units. LastHitBy of -1 shows the front player was never hit.
            Play.Tap(_back, "Dig");
            Play.Run($"stick {_back} 1 0");
            Play.Tap(_back, "Dash");
            Play.Run($"stick {_back} 0 0", "wait 0.3");
            Assert.True(Back.transform.position.x > spot.x + 2);
            Assert.Equal(-1, Front.LastHitBy);
        }

        [Fact]
        public void ChargingPushesUpNearbyPlayersByHoldTimeAndReleasesWhenHeldTooLong()
        {
            // The back player holds Attack for 0.6 s from 1.5 units behind. It must be Charging
            // with a ChargeIndicator scale above 3, and it moves only 0.3 to 0.55 units in half a
            // second of full stick.
            Play.WalkTo(_back, Front.transform.position - new Vector3(0, 0, 1.5f));
            Play.Face(_back, 0, 1);
            Play.Run($"press {_back} Attack", "wait 0.6");
            Assert.Equal(State.Charging, Back.CurrentState);
            Assert.True(Play.Child(Back, "ChargeIndicator").localScale.x > 3);
            var start = Back.transform.position;
            Play.Run($"stick {_back} 1 0", "wait 0.5", $"stick {_back} 0 0");
            Assert.InRange(Back.transform.position.x - start.x, 0.3f, 0.55f);

            // The release comes after about 1.1 s of holding and pushes the front player up with a
            // force of 15 to 16 in y, credited to the charger.
            Play.Run($"release {_back} Attack", "wait 0.02");
            Assert.InRange(Front.GetComponent<ForceReceiver>().Value.y, 15f, 16f);
            Assert.Equal(_back, Front.LastHitBy);
            Assert.Equal(State.Walking, Back.CurrentState);

            // A fresh hold is still Charging at 1.2 s but has ended on its own by 1.4 s.
            Play.Run("wait 1", $"press {_back} Attack", "wait 1.2");
            Assert.Equal(State.Charging, Back.CurrentState);
            Play.Run("wait 0.2");
            Assert.Equal(State.Walking, Back.CurrentState);
        }

        [Fact]
        public void LeapingHitsPlayersWhereItLandsAndCoolsDown()
        {
            // From 4 units behind, Dig then Attack makes a leap. Within 0.3 s the leaper is
            // Walking again, and the target is stunned, credited to it and lifted above 0.5.
            Play.WalkTo(_back, Front.transform.position - new Vector3(0, 0, 4));
            Play.Face(_back, 0, 1);
            Play.Tap(_back, "Dig");
            Play.Tap(_back, "Attack");
            Play.Run("wait 0.3");
            Assert.Equal(State.Walking, Back.CurrentState);
            Assert.Equal(State.Stunned, Front.CurrentState);
            Assert.Equal(_back, Front.LastHitBy);
            Assert.True(Front.transform.position.y > 0.5f);

            // After 2.2 s digging is allowed again, but Attack no longer leaps, so the character
            // stays Digging.
            Play.Run("wait 2.2");
            Play.Tap(_back, "Dig");
            Play.Tap(_back, "Attack");
            Assert.Equal(State.Digging, Back.CurrentState);
        }

        [Fact]
        public void AForceStunsForASecondAndAnUpwardPushLiftsUntilLanding()
        {
            Play.WalkTo(_back, Front.transform.position - new Vector3(0, 0, 1.5f));
            Play.Run($"press {_back} Attack", "wait 0.6", $"release {_back} Attack", "wait 0.1");
            // The charged hit from 0.6 s of holding shows the StunIcon 0.1 s after release.
            var icon = Play.Child(Front, "StunIcon");
            Assert.True(icon.gameObject.activeSelf);
            var spin = icon.eulerAngles.z;
            Play.Run("wait 0.1");
            // The icon turns 36° in 0.1 s, which is 360° a second. Mathf.Repeat wraps the expected
            // angle into 0 to 360, for example 350 + 36 gives 26.
            Assert.Equal(Mathf.Repeat(spin + 36, 360), icon.eulerAngles.z, 0);
            // The icon's yaw matches the main camera's yaw.
            Assert.Equal(Camera.main.transform.eulerAngles.y, icon.eulerAngles.y, 1);
            Assert.False(Front.IsGrounded);
            Assert.True(Front.transform.position.y > 0.5f);
            // The push is measured in the air and must have shrunk half a second later.
            var push = Front.GetComponent<ForceReceiver>().Value.magnitude;
            Play.Run("wait 0.5");
            Assert.True(Front.GetComponent<ForceReceiver>().Value.magnitude < push);
            // The stun still holds 0.7 s after release, has ended by 1.2 s with the icon hidden,
            // and two seconds later the character has landed at height 0.
            Assert.Equal(State.Stunned, Front.CurrentState);
            Play.Run("wait 0.5");
            Assert.Equal(State.Walking, Front.CurrentState);
            Assert.False(icon.gameObject.activeSelf);
            Play.Run("wait 2");
            Assert.True(Front.IsGrounded);
            Assert.Equal(0, Front.transform.position.y, 2);
        }

        [Fact]
        public void AHammerIsPickedUpThrownAtTheTargetAndPickedUpAgain()
        {
            var spot = Back.transform.position;
            Play.WalkTo(_back, new Vector3(-2, 0, 0));
            Assert.True(Back.HasHammer);
            Play.WalkTo(_back, spot);
            Play.Face(_back, 0, 1);
            // Facing the front player, Interact throws the hammer at once. Half a second later the
            // target is stunned and credited to the thrower.
            Play.Tap(_back, "Interact");
            Assert.False(Back.HasHammer);
            Play.Run("wait 0.5");
            Assert.Equal(State.Stunned, Front.CurrentState);
            Assert.Equal(_back, Front.LastHitBy);
            Play.Run("wait 2");
            // After two more seconds the hammer's collider is a trigger, and walking onto it picks
            // it up again.
            var hammer = Object.FindObjectOfType<Throwable>();
            Assert.True(hammer.GetComponent<Collider>().isTrigger);
            Play.WalkTo(_back, hammer.transform.position);
            Assert.True(Back.HasHammer);
        }

        [Fact]
        public void ADeathZoneKillsAndReportsTheLastHitter()
        {
            // The listener stores the PlayerKilledBy pair, where Item1 is the victim and Item2 the
            // killer. The front player walks into the zone at x = 8 without ever being hit, so the
            // killer is -1.
            IntPair killed = default;
            Assets.PlayerKilledBy.Event.Register(pair => killed = pair);
            Play.WalkTo(_front, new Vector3(8, 0, 0));
            Assert.True(Front.IsDead);
            Assert.Equal(State.Dead, Front.CurrentState);
            Assert.Equal(_front, killed.Item1);
            Assert.Equal(-1, killed.Item2);
            // The text that Game.Run("screen") returns must name the dead player and contain
            // "dead".
            Assert.Contains($"Player{_front}: Dead", Game.Run("screen"));
            Assert.Contains("dead", Game.Run("screen"));
        }
    }
}
