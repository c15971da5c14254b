/*
 * Runs the pre-match countdown, ticking a shared timer down while the all-players-ready event last
 * reported true. At zero it raises the start-match event, loads a random level, turns off
 * default-category input and hides the countdown objects. A false ready signal stops the count,
 * hides those objects and refills the timer, so readiness must hold for the whole duration.
 */
using UnityAtoms.BaseAtoms;
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using Mole.Management;

namespace Mole.Util
{
    public class StartMatchTimer : MonoBehaviour
    {
        [SerializeField] private float _secondsUntilStart = 3f;
        
        [SerializeField] private FloatReference _timer;
        [SerializeField] private BoolEventReference _allPlayersReady;

        [SerializeField] private VoidBaseEventReference _startMatch;

        [SerializeField] private List<GameObject> _gameObjectsToDisplayOnCountdown; 
        private bool _isCountingDown;

        private void Awake()
        {
            if (_allPlayersReady is null)
            {
                Debug.LogError("All Players Ready Bool event reference is missing!");
            }

            if (_startMatch is null)
            {
                Debug.LogError("Start Match Void base Event reference is missing!");
            }

            // The countdown objects start hidden and are shown only while all players are ready.
            _timer.Value = _secondsUntilStart;

            foreach (GameObject gameObject in _gameObjectsToDisplayOnCountdown)
            {
                gameObject.SetActive(false);
            }
        }

        private void OnEnable()
        {
            _allPlayersReady.Event?.Register(SetIsCountingDown);
        }

        private void OnDisable()
        {
            _allPlayersReady.Event?.Unregister(SetIsCountingDown);
        }

        private void Update()
        {
            if (!_isCountingDown)
            {
                return;
            }

            _timer.Value -= Time.deltaTime;

            // Needs SceneManagement.Instance; while it is null the timer keeps dropping below zero
            // and this check repeats every frame.
            if (_timer.Value <= 0 && SceneManagement.Instance != null)
            {
                _startMatch.Event?.Raise();

                SceneManagement.Instance.LoadRandomLevel();

                RewiredMapHandler.SetMapActive(false, RewiredConsts.Category.Default);

                foreach (GameObject gameObject in _gameObjectsToDisplayOnCountdown)
                {
                    gameObject.SetActive(false);
                }

                // Disabling stops a second level load, and OnDisable also drops the ready
                // listener.
                enabled = false;
            }
        }

        private void SetIsCountingDown(bool allReady)
        {
            _isCountingDown = allReady;
            
            foreach (GameObject gameObject in _gameObjectsToDisplayOnCountdown)
            {
                gameObject.SetActive(allReady);
            }

            if (!allReady)
            {
                // Refilled only on cancel: a repeated true keeps the remaining time, so 1.2 of 3
                // seconds left stays 1.2.
                _timer.Value = _secondsUntilStart;
            }
        }
    }
}
