/*
 * Shows a live countdown to a given moment. StartTimer stores the target time and arms the timer.
 * Each Update then writes the remaining whole-second span into timeText until the target has
 * passed, when the object deactivates itself.
 */
using System;
using TMPro;
using UnityEngine;

namespace EVDARIA.WordTraveler {
    public class Countdown : MonoBehaviour {
        public TextMeshProUGUI  timeText;

        private bool            _startTimer;
        private DateTime        _freeItemTime;

        public void Update() {
            if (!_startTimer)
                return;

            // The remaining time is negative once the target moment is behind the local clock.
            var currentTime = _freeItemTime - DateTime.Now;

            // Past the target, the timer is disarmed and the object hidden, so Update no longer
            // runs while it stays inactive.
            if (currentTime < TimeSpan.Zero) {
                _startTimer = false;
                gameObject.SetActive( false );
            } else {
                // Rebuilt from days, hours, minutes and seconds so fractions of a second are not shown.
                timeText.text = new TimeSpan(currentTime.Days, currentTime.Hours, currentTime.Minutes, currentTime.Seconds).ToString();
            }
        }

        public void StartTimer(DateTime freeItemTime) {
            _freeItemTime = freeItemTime;
            _startTimer = true;
        }
    }
}
