/*
 * Swaps the live virtual camera when the round-over event fires and turns off default-category
 * input for every player. After half a second, it moves the surviving character to the winner spot
 * and adds it to the scene's target group. Awake hides the round-over camera, OnEnable and
 * OnDisable tie Switch to the event, and Switch starts the coroutine that places the winner.
 */
using UnityEngine;
using Cinemachine;
using UnityAtoms.BaseAtoms;
using System.Collections;
using Mole.Management;
using System.Linq;
using Mole.Controller;

namespace Mole.Util
{
    public class CinemachineEndOfRoundTargetSwitcher : MonoBehaviour
    {
        [SerializeField] private VoidBaseEventReference _roundOver;
        [SerializeField] private Transform _endOfRoundWinnerPosition;
        [SerializeField] private CinemachineVirtualCamera _playingPosition;
        [SerializeField] private CinemachineVirtualCamera _roundOverPosition;

        private void Awake()
        {
            if (_roundOver is null)
            {
                Debug.LogError("Round Over Void base event reference is missing!");
            }

            if (_playingPosition == null)
            {
                Debug.LogError("Playing Position reference is missing!");
            }

            if (_roundOverPosition == null)
            {
                Debug.LogError("Round Over position reference is missing!");
            }
            // Starting with the round-over camera inactive leaves the playing camera as the live
            // one until Switch runs.
            _roundOverPosition.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            _roundOver.Event?.Register(Switch);
        }

        private void OnDisable()
        {
            _roundOver.Event?.Unregister(Switch);
        }

        private void Switch()
        {
            _roundOverPosition.gameObject.SetActive(true);
            _playingPosition.gameObject.SetActive(false);

            RewiredMapHandler.SetMapActive(false, RewiredConsts.Category.Default);

            StartCoroutine(SetPositionAndRotationOfWinner());
        }

        private IEnumerator SetPositionAndRotationOfWinner() {
            // The winner is the first character whose IsDead is false, chosen before the wait, in
            // the order FindObjectsOfType returns them.
            Controller.KinematicCharacterController winner = FindObjectsOfType<Controller.KinematicCharacterController>().Where((kcc) => !kcc.IsDead).ToList()[0];
            yield return new WaitForSeconds(0.5f);
            winner.Motor.SetPositionAndRotation(_endOfRoundWinnerPosition.position, _endOfRoundWinnerPosition.localRotation, true);
            CinemachineTargetGroup cinemachineTargetGroup = FindObjectOfType<CinemachineTargetGroup>();
            if (cinemachineTargetGroup)
            {
                // The winner joins the group with weight 1 and radius 5, so the round-over camera
                // frames it.
                cinemachineTargetGroup.AddMember(winner.transform, 1, 5);
            }
        }
    }
}
