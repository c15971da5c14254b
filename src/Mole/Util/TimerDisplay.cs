/*
 * Shows the integer part of a float reference in the attached TMP text each frame, and shows the
 * _start text instead once the value is 1 or less.
 */
using TMPro;
using UnityEngine;
using UnityAtoms.BaseAtoms;

namespace Mole.Util
{
    [RequireComponent(typeof(TMP_Text))]
    public class TimerDisplay : MonoBehaviour
    {
        [SerializeField] private FloatReference _timer;
        [SerializeField] private string _start = "Start";

        private TMP_Text _display;


        private void Awake() => _display = GetComponent<TMP_Text>();
        private void Start() => _display.text = $"{(int)_timer.Value}";


        private void Update()
        {
            // The cast truncates, so 3.7 shows "3", while 1.0 shows _start.
            _display.text = _timer.Value > 1 ? $"{(int)_timer.Value}" : _start;
        }
    }
}
