/*
 * Counts a shared float timer down from a start value each frame. At zero it fires the completion
 * event, re-enables default-category input for every player and disables itself, so it completes
 * once. In OnStart mode counting begins at the first Update; in OnEvent mode it waits until the
 * assigned atom event calls StartCountdown.
 */
using Mole.Management;
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Events;

namespace Mole.Util
{
    public class Countdown : MonoBehaviour
    {
        public enum Mode
        {
            OnStart,
            OnEvent,
        }

        [SerializeField] private FloatReference _timer;
        [SerializeField] private float _startTime = 4;
        [SerializeField] private Mode _mode;
        [SerializeField] private UnityAtoms.AtomEventBase _event;
        [SerializeField] private UnityEvent _onComplete;

        private bool _started;

        private void Awake()
        {
            if (_mode == Mode.OnStart)
            {
                _started = true;
            }

            // The timer is filled in Awake even when counting waits for an event, so anything
            // reading it shows the start value meanwhile.
            _timer.Value = _startTime;
        }

        private void OnEnable()
        {
            if (_mode == Mode.OnEvent)
            {
                _event.Register(StartCountdown);
            }
        }

        private void OnDisable()
        {
            if (_mode == Mode.OnEvent)
            {
                _event.Unregister(StartCountdown);
            }
        }

        private void Update()
        {
            if (!_started)
            {
                return;
            }

            // Example: with the default start of 4 at 60 frames a second, about 240 frames pass
            // before the value reaches zero or below.
            _timer.Value -= Time.deltaTime;

            if (_timer.Value <= 0)
            {
                _onComplete.Invoke();

                RewiredMapHandler.SetMapActive(true, RewiredConsts.Category.Default);

                // Disabling stops Update, and in OnEvent mode OnDisable also unregisters from the
                // event.
                enabled = false;
            }
        }

        private void StartCountdown()
        {
            _started = true;
        }
    }
}
