 /*
  * Each frame, reads the movement stick from CharacterInputReader and forwards it to every
  * assigned movement modifier that is enabled, after flattening it onto the horizontal plane and
  * normalizing it. All five modifiers receive the same vector. Which ones actually get it depends
  * only on whether their components are enabled, so a behaviour is switched on or off on the
  * modifier, not here. Update feeds them in a fixed order: walking, digging, hammer leap, dash,
  * hammer charge.
  */
 using UnityEngine;

namespace Mole.Controller
{
    public class CharacterInputBinder : MonoBehaviour
    {

        [SerializeField] private CharacterInputReader _characterInputReader = default;

        [SerializeField] private WalkingModifier _walkingModifier = default;
        [SerializeField] private DiggingModifier _diggingModifier = default;
        [SerializeField] private HammerChargeModifier _hammerChargeModifier = default;
        [SerializeField] private DashModifier _dashModifier = default;
        [SerializeField] private HammerLeapModifier _hammerLeapModifier = default;

        private void Update() {
            UpdateWalking();
            UpdateDigging();
            UpdateHammerLeap();
            UpdateDash();
            UpdateHammerCharge();
        }

        private void UpdateWalking() {
            // Unity's bool conversion fails for an unassigned or destroyed component, so a missing
            // modifier is skipped without an error.
            if(!_walkingModifier || !_walkingModifier.enabled) {
                return;
            }
            Vector2 axis = _characterInputReader.GetMovementAxis();
            // The stick's y goes to world z, so stick-up means forward. Normalizing turns a
            // diagonal (1, 1) into about (0.707, 0, 0.707), and a zero axis stays zero.
            Vector3 movement = new Vector3(axis.x, 0, axis.y).normalized;
            _walkingModifier?.SetInput(movement);
        }

        private void UpdateDigging() {
            if (!_diggingModifier || !_diggingModifier.enabled) {
                return;
            }
            Vector2 axis = _characterInputReader.GetMovementAxis();
            Vector3 movement = new Vector3(axis.x, 0, axis.y).normalized;
            _diggingModifier?.SetInput(movement);
        }

        private void UpdateDash() {
            if (!_dashModifier || !_dashModifier.enabled) {
                return;
            }
            Vector2 axis = _characterInputReader.GetMovementAxis();
            Vector3 movement = new Vector3(axis.x, 0, axis.y).normalized;
            _dashModifier?.SetInput(movement);
        }

        private void UpdateHammerLeap() {
            if (!_hammerLeapModifier || !_hammerLeapModifier.enabled) {
                return;
            }
            Vector2 axis = _characterInputReader.GetMovementAxis();
            Vector3 movement = new Vector3(axis.x, 0, axis.y).normalized;
            _hammerLeapModifier?.SetInput(movement);
        }

        private void UpdateHammerCharge() {
            if(!_hammerChargeModifier || !_hammerChargeModifier.enabled) {
                return;
            }
            Vector2 axis = _characterInputReader.GetMovementAxis();
            Vector3 movement = new Vector3(axis.x, 0, axis.y).normalized;
            _hammerChargeModifier?.SetInput(movement);
        }
    }
}
