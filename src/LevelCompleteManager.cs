/*
 * Runs the level-complete screen. Start plays a sound, finds the current pack and level in
 * DataManager, shows them and advances CurrentLevel by one. For a newly completed level it raises
 * GameData.Progress[1], saves, and offers a rewarded ad for a clue or a hint depending on the
 * level's position in the pack. OnWatchAd shows the ad, and HandleShowResult reads back the button
 * text set in Start to decide which count to raise. GoBackToGame returns to the game scene after a
 * short delay.
 */
using System.Linq;
using DG.Tweening;
using PathologicalGames;
using TMPro;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters;
using VoxelBusters.NativePlugins;

namespace EVDARIA.WordTraveler {
    public class LevelCompleteManager : Singleton<TitleManager> {
        public Image            PackImage;
        public TextMeshProUGUI  PackText;
        public TextMeshProUGUI  LevelText;
        public AudioSource      LevelCompleteSound;
        public Button           ShareButton;
        public TextMeshProUGUI  ShareButtonText;
        public Image            ItemImage;
        public Sprite           HintSprite;
        public Sprite           ClueSprite;

        /// <summary>
        /// If no DataManager exists yet, for example when this scene is opened directly, load scene
        /// 0 so the shared data is created first, and stay disabled so Start does not run without it.
        /// </summary>
        public void Awake() {
            if(DataManager.Instance == null) {
                SceneManager.LoadScene( 0 );
                enabled = false;
            }
        }

        public void Start() {
            if (DataManager.Instance.GameData.SoundOn) {
                PoolManager.Pools[ "Audio" ].Spawn( LevelCompleteSound ).Play();
            }

            // If the pack or level is not found, Start returns early, leaving texts and sprites
            // unset and CurrentLevel unchanged.
            var pack = DataManager.Instance.Packs.FirstOrDefault(p => p.id == DataManager.Instance.CurrentPack);

            if (pack == null)
                return;

            var level = DataManager.Instance.Levels.FirstOrDefault(l => l.packId == DataManager.Instance.CurrentPack && l.levelInPack == DataManager.Instance.CurrentLevel);

            if (level == null)
                return;

            // The pack sprite is instantiated as a copy rather than assigned directly.
            PackImage.sprite    = Instantiate( pack.sprite );
            PackText.text       = pack.name;
            LevelText.text      = "Level " + level.levelInPack + " Complete!";

            // CurrentLevel is advanced here so GoBackToGame works from the next level's position.
            DataManager.Instance.CurrentLevel++;

            // A level is new only if its id is at least Progress[1]. With Progress[1] = 12,
            // completing level 12 offers a reward and sets it to 13, while replaying level 11
            // hides the button.
            if (level.id + 1 > DataManager.Instance.GameData.Progress[ 1 ]) {
                // Levels 5, 10 and 15 within a pack offer a clue; every other new level offers a
                // hint.
                switch (level.levelInPack) {
                    case 5:
                    case 10:
                    case 15:
                        ShareButtonText.text = "Watch ad for a clue!";
                        ItemImage.sprite = ClueSprite;
                        break;
                    default:
                        ShareButtonText.text = "Watch ad for a hint!";
                        ItemImage.sprite = HintSprite;
                        break;
                }

                DataManager.Instance.GameData.Progress[ 1 ] = level.id + 1;
                DataManager.Instance.Save();

                AnalyticsManager.Instance.LevelCompleted( level.id );
            } else {
                ShareButtonText.text = "Thank you for watching!";
                ShareButton.gameObject.SetActive( false );
            }
        }

        public void GoBackToGame() {
            DOVirtual.DelayedCall( 0.5f, () => {
                // Start has already advanced CurrentLevel, so 6, 11 and 16 mean levels 5, 10 and
                // 15 were just completed; only those show an interstitial before the game scene
                // loads.
                switch (DataManager.Instance.CurrentLevel) {
                    case 6:
                    case 11:
                    case 16:
                        AdManager.Instance.ShowInterstitial();
                        break;
                }

                SceneManager.LoadScene( "05_Game" );
            } );
        }

        public void OnWatchAd() {
            // The ad placement is chosen by the sound setting, so a muted player gets the muted
            // placement.
            var option = DataManager.Instance.GameData.SoundOn ? "rewardedVideo" : "rewardedVideoMuted";

            if (!Advertisement.IsReady( option )) {
                NPBinding.UI.ShowToast( "Oops! Could not load advertisement. Check your internet connection.", eToastMessageLength.LONG );
            } else {
                Advertisement.Show( option, new ShowOptions { resultCallback = HandleShowResult } );
            }
        }

        /// <summary>
        /// Only a finished ad awards anything. The reward type is decided by comparing the button
        /// text with the exact string set in Start, so those strings must stay identical.
        /// </summary>
        private void HandleShowResult( ShowResult result ) {
            switch( result ) {
                case ShowResult.Finished:
                    // Disabling the button component stops this screen from claiming the reward
                    // again.
                    ShareButton.enabled = false;

                    if (ShareButtonText.text == "Watch ad for a clue!") {
                        NPBinding.UI.ShowToast( "Thank you for watching.  +1 Clue!", eToastMessageLength.LONG );
                        DataManager.Instance.GameData.CluesAvailable += 1;
                    } else {
                        NPBinding.UI.ShowToast( "Thank you for watching.  +1 Hint!", eToastMessageLength.LONG );
                        DataManager.Instance.GameData.HintsAvailable += 1;
                    }

                    ShareButtonText.text = "Thank you for watching!";

                    DataManager.Instance.Save();

                    break;

                case ShowResult.Skipped:
                    NPBinding.UI.ShowToast( "The ad did not finish. Nothing awarded.", eToastMessageLength.LONG );
                    break;

                case ShowResult.Failed:
                    NPBinding.UI.ShowToast( "Oops! Could not load advertisement. Check your internet connection.", eToastMessageLength.LONG );
                    break;

                default:
                    NPBinding.UI.ShowToast( "Oops! Could not load advertisement. Check your internet connection.", eToastMessageLength.LONG );
                    break;
            }
        }
    }
}
