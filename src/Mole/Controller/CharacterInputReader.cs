/*
 * Wraps one Rewired player and turns its configured actions into movement axes and per-frame
 * button flags for the character scripts. Awake looks up the player from playerID. If playerID
 * changes later, ReloadPlayerInput must be called, or every query keeps reading the old player.
 */
using Rewired;
using UnityEngine;

namespace Mole.Controller
{
    public class CharacterInputReader : MonoBehaviour
    {
        /// <summary>
        /// When true, axes are read unsmoothed through the Raw calls; when false, Rewired's
        /// filtered values are used.
        /// </summary>
        [SerializeField] private bool useRawInput = true;
        public int playerID = 0;
        [ActionIdProperty(typeof(RewiredConsts.Action))]
        public int moveRightAction = RewiredConsts.Action.MoveRight;
        [ActionIdProperty(typeof(RewiredConsts.Action))]
        public int moveForwardAction = RewiredConsts.Action.MoveForward;
        [ActionIdProperty(typeof(RewiredConsts.Action))]
        public int attackAction = RewiredConsts.Action.Attack;
        [ActionIdProperty(typeof(RewiredConsts.Action))]
        public int digAction = RewiredConsts.Action.Dig;
        [ActionIdProperty(typeof(RewiredConsts.Action))]
        public int pauseAction = RewiredConsts.Action.Pause;
        [ActionIdProperty(typeof(RewiredConsts.Action))]
        public int dashAction = RewiredConsts.Action.Dash;
        [ActionIdProperty(typeof(RewiredConsts.Action))]
        public int hammerAction = RewiredConsts.Action.Interact;
        private Player _player;

        private void Awake() {
            ReloadPlayerInput();
        }
        public void ReloadPlayerInput() {
            _player = ReInput.players.GetPlayer(playerID);
        }

        public float GetHorizontalMovementInput() {
            return useRawInput ? _player.GetAxisRaw(moveRightAction) : _player.GetAxis(moveRightAction);
        }

        public float GetVerticalMovementInput() {
            return useRawInput ? _player.GetAxisRaw(moveForwardAction) : _player.GetAxis(moveForwardAction);
        }

        /// <summary>
        /// Returns both movement actions as one vector, with x from moveRightAction and y from
        /// moveForwardAction.
        /// </summary>
        public Vector2 GetMovementAxis() {
            return useRawInput ? _player.GetAxis2DRaw(moveRightAction, moveForwardAction) : _player.GetAxis2D(moveRightAction, moveForwardAction);
        }

        /// <summary>
        /// ButtonDown is true only on the frame the button goes down, and ButtonUp only on the
        /// frame it is released.
        /// </summary>
        public bool DiggingPressed => _player.GetButtonDown(digAction);
        public bool DashPressed => _player.GetButtonDown(dashAction);
        public bool HammerThrowPressed => _player.GetButtonDown(hammerAction);
        /// <summary>
        /// Leap and charge both read attackAction, so both report true on the same frame.
        /// </summary>
        public bool HammerLeapPressed => _player.GetButtonDown(attackAction);
        public bool HammerChargePressed => _player.GetButtonDown(attackAction);
        public bool HammerChargeReleased => _player.GetButtonUp(attackAction);
    }
}
