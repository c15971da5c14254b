/*
 * Runs the mole's state machine over its modifier components. Update checks the current state's
 * exit conditions and the input; LateUpdate can override the result with a stun; and SwitchTo is
 * the only place the enabled modifier changes. The state is whichever Behaviour _current holds.
 * The modifiers report back only through flags such as IsDashComplete, IsLeapComplete, IsStunned
 * and MaxDurationExceeded. The prefab must start with WalkingModifier as the only enabled
 * modifier.
 */
using Mole.Gameplay;
using UnityEngine;

namespace Mole.Controller
{
    /// <summary>
    /// Keeps exactly one state modifier enabled and switches on the input and on what the modifiers
    /// report; ForceReceiver stays on throughout. It runs before the other scripts, so it looks at the
    /// forces of this frame in LateUpdate before ForceReceiver forgets them.
    /// </summary>
    [RequireComponent(typeof(KinematicCharacterController))]
    [DefaultExecutionOrder(-1)]
    public class CharacterStateMachine : MonoBehaviour
    {
        [SerializeField] private CharacterInputReader _characterInputReader = default;
        [SerializeField] private ForceReceiver _forceReceiver = default;
        [SerializeField] private Thrower _thrower = default;

        [SerializeField] private WalkingModifier _walkingModifier = default;
        [SerializeField] private DiggingModifier _diggingModifier = default;
        [SerializeField] private DashModifier _dashModifier = default;
        [SerializeField] private HammerChargeModifier _hammerChargeModifier = default;
        [SerializeField] private HammerLeapModifier _hammerLeapModifier = default;
        [SerializeField] private StunnedModifier _stunnedModifier = default;
        [SerializeField] private DeathModifier _deathModifier = default;

        private KinematicCharacterController _controller;
        private Behaviour _current;

        private void Awake()
        {
            _controller = GetComponent<KinematicCharacterController>();
            // Walking must be the only modifier enabled when this runs; the prefab disables the
            // rest.
            _current = _walkingModifier;
        }

        private void Update()
        {
            // Death is terminal: once switched to it, neither Update nor LateUpdate leaves it.
            if (_current == _deathModifier) {
                return;
            }
            if (_controller.IsDead) {
                SwitchTo(_deathModifier);
                return;
            }

            if (_current == _walkingModifier) {
                UpdateWalking();
            } else if (_current == _diggingModifier) {
                UpdateDigging();
            } else if (_current == _dashModifier) {
                if (_dashModifier.IsDashComplete) {
                    SwitchTo(_walkingModifier);
                }
            } else if (_current == _hammerChargeModifier) {
                UpdateHammerCharge();
            } else if (_current == _hammerLeapModifier) {
                if (_hammerLeapModifier.IsLeapComplete) {
                    SwitchTo(_walkingModifier);
                    // The leap cooldown starts as the leap ends; UpdateDigging checks it before
                    // allowing another leap.
                    _hammerLeapModifier.StartCooldown();
                }
            } else if (_current == _stunnedModifier && !_stunnedModifier.IsStunned) {
                SwitchTo(_walkingModifier);
            }
        }

        private void LateUpdate()
        {
            // Another force while stunned starts the stun again.
            if (_current != _deathModifier && !_controller.IsDead && _forceReceiver.ForceReceived) {
                SwitchTo(_stunnedModifier);
            }
        }

        private void UpdateWalking() {
            // Priority is dig, then charge, then throw; throwing is instant and leaves the state
            // at Walking.
            if (_characterInputReader.DiggingPressed && !_diggingModifier.IsDiggingOnCooldown) {
                SwitchTo(_diggingModifier);
            } else if (_characterInputReader.HammerChargePressed) {
                SwitchTo(_hammerChargeModifier);
            } else if (_characterInputReader.HammerThrowPressed) {
                _thrower.Throw();
            }
        }

        private void UpdateDigging() {
            // Pressing dig again toggles back to walking; dash and leap can only start from
            // Digging.
            if (_characterInputReader.DiggingPressed || _diggingModifier.MaxDurationExceeded) {
                SwitchTo(_walkingModifier);
            } else if (_characterInputReader.DashPressed) {
                SwitchTo(_dashModifier);
            } else if (_characterInputReader.HammerLeapPressed && !_hammerLeapModifier.IsLeapOnCooldown) {
                SwitchTo(_hammerLeapModifier);
            }
        }

        /// <summary>
        /// The modifier turns itself off when it releases on its own, held past full charge.
        /// </summary>
        private void UpdateHammerCharge() {
            if (_characterInputReader.HammerChargeReleased) {
                _hammerChargeModifier.Release();
                SwitchTo(_walkingModifier);
            } else if (!_hammerChargeModifier.enabled) {
                SwitchTo(_walkingModifier);
            }
        }

        /// <summary>
        /// Leaving Digging, whatever the next state, starts its cooldown.
        /// </summary>
        private void SwitchTo(Behaviour next) {
            // Disabling before enabling means a switch to the current state, as a repeated stun
            // does, turns it off and on again.
            var previous = _current;
            previous.enabled = false;
            if (previous == _diggingModifier) {
                _diggingModifier.StartCooldown();
            }
            _current = next;
            next.enabled = true;
        }
    }
}
