using System;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace EVDARIA.WordTraveler {
    /// <summary>
    /// Holds the title bar and the dialogs kept across scenes: settings, hints, clues, sync and help.
    /// The hints and clues dialogs hand out a free item every MinutesBetweenFreeItems.
    /// </summary>
    public class DialogManager : Singleton<DialogManager> {
        [Header( "Title" )]
        public DOTweenAnimation TitleAnimation;
        public CanvasGroup TitleCanvasGroup;

        [Header( "Dialogs" )]
        public GameObject SettingsDialog;
        public GameObject HintsDialog;
        public GameObject CluesDialog;
        public GameObject SyncDialog;
        public GameObject HelpDialog;

        [Header( "Free items" )]
        public Countdown HintsCountdown;
        public Countdown CluesCountdown;

        public void OpenSettingsDialog() {
            SettingsDialog.SetActive( true );
        }

        public void OpenHintsDialog(TextMeshProUGUI counterText) {
            HintsDialog.SetActive( true );
            var gameData = DataManager.Instance.GameData;
            GiveFreeItem( ref gameData.FreeHintTime, ref gameData.HintsAvailable, HintsCountdown, counterText );
        }

        public void OpenCluesDialog(TextMeshProUGUI counterText) {
            CluesDialog.SetActive( true );
            var gameData = DataManager.Instance.GameData;
            GiveFreeItem( ref gameData.FreeClueTime, ref gameData.CluesAvailable, CluesCountdown, counterText );
        }

        public void OpenSyncDialog() {
            SyncDialog.SetActive( true );
        }

        public void OpenHelpDialog() {
            HelpDialog.SetActive( true );
        }

        /// <summary>
        /// The settings dialog's sound switch.
        /// </summary>
        public void ToggleSound() {
            DataManager.Instance.GameData.SoundOn = !DataManager.Instance.GameData.SoundOn;
            DataManager.Instance.Save();
        }

        /// <summary>
        /// Once the minutes since the stored time have passed, adds one item, stores the time as now
        /// and saves; otherwise the countdown runs to the next free item. Times are local, as
        /// Countdown reads them.
        /// </summary>
        private void GiveFreeItem(ref string storedTime, ref int available, Countdown countdown, TextMeshProUGUI counterText) {
            var nextFreeItem = DateTime.Parse( storedTime ).AddMinutes( DataManager.Instance.MinutesBetweenFreeItems );
            if (DateTime.Now < nextFreeItem) {
                countdown.gameObject.SetActive( true );
                countdown.StartTimer( nextFreeItem );
                return;
            }

            countdown.gameObject.SetActive( false );
            storedTime = DateTime.Now.ToString();
            available++;
            counterText.text = available.ToString();
            DataManager.Instance.Save();
        }
    }
}
