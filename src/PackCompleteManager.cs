/*
 * Runs the pack-complete screen. Start plays a sound, finds the finished pack, the next pack and
 * the last level, shows both packs, and moves CurrentPack on with CurrentLevel reset to 1. It
 * compares the finished level and pack with GameData.Progress to set the share button text and the
 * _giveThemHintsForSharing flag, saving whenever progress rises. OnShare posts through
 * FacebookManager, and ShareCallback checks the result before granting hints once and saving.
 * GoBackToGame shows an interstitial and then loads the game scene after a short delay.
 */
using System.Linq;
using DG.Tweening;
using Facebook.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using PathologicalGames;

namespace EVDARIA.WordTraveler {
    public class PackCompleteManager : Singleton<TitleManager> {
        public RectTransform        Images;
        public Image                PackImageNew;
        public Image                PackImageOld;
        public TextMeshProUGUI      PackTextNew;
        public TextMeshProUGUI      PackTextOld;
        public TextMeshProUGUI      PackCompleteText;
        public Button               ShareButton;
        public TextMeshProUGUI      ShareButtonText;
        public AudioSource          PackCompleteSound;
        public DOTweenAnimation     PackScaleAnimation;

        /// <summary>
        /// Set in Start when progress rose, and cleared once hints are granted, so a second share
        /// from the same screen gives nothing.
        /// </summary>
        private bool _giveThemHintsForSharing;

        /// <summary>
        /// Without a DataManager, scene 0 is loaded and this component disabled so that Start never
        /// runs without shared data.
        /// </summary>
        public void Awake() {
            if (DataManager.Instance == null) {
                SceneManager.LoadScene( 0 );
                enabled = false;
            }
        }

        private void Start() {
            if (DataManager.Instance.GameData.SoundOn) {
                PoolManager.Pools[ "Audio" ].Spawn( PackCompleteSound ).Play();
            }

            var oldPack     = DataManager.Instance.Packs.FirstOrDefault(p => p.id == DataManager.Instance.CurrentPack);
            // The next pack is found by id CurrentPack + 1, so pack ids must be consecutive. If
            // either pack is absent, Start stops before changing any state.
            var newPack     = DataManager.Instance.Packs.FirstOrDefault( p => p.id == (DataManager.Instance.CurrentPack + 1) ); 

            if (oldPack == null || newPack == null)
                return;

            // CurrentLevel still points at the last level of the finished pack here.
            var level = DataManager.Instance.Levels.FirstOrDefault(l => l.packId == DataManager.Instance.CurrentPack && l.levelInPack == DataManager.Instance.CurrentLevel);

            if (level == null)
                return;

            // The new pack image starts at zero scale, so it is invisible until something scales
            // it up.
            PackImageNew.gameObject.transform.localScale = Vector3.zero;

            PackImageOld.sprite     = Instantiate( oldPack.sprite );
            PackImageNew.sprite     = Instantiate( newPack.sprite );
            PackTextOld.text        = oldPack.name;
            PackTextNew.text        = newPack.name;
            PackCompleteText.text   = "Pack Complete!";

            // The pack advances only after both packs and the level were found.
            DataManager.Instance.CurrentPack++;
            DataManager.Instance.CurrentLevel = 1;

            if (level.id + 1 > DataManager.Instance.GameData.Progress[ 1 ]) {
                ShareButtonText.text    = "Share for a hint!";
                _giveThemHintsForSharing = true;

                DataManager.Instance.GameData.Progress[ 1 ] = level.id + 1;
                DataManager.Instance.Save();
            } 

            // CurrentPack now holds the next pack's id. Finishing pack 3 with Progress[0] = 3
            // makes CurrentPack 4, which raises Progress[0] to 4; otherwise the button is hidden
            // and the flag cleared.
            if (DataManager.Instance.CurrentPack > DataManager.Instance.GameData.Progress[ 0 ]) {
                ShareButtonText.text    = "Share for 3 hints!";
                _giveThemHintsForSharing = true;

                DataManager.Instance.GameData.Progress[ 0 ] = DataManager.Instance.CurrentPack;
                DataManager.Instance.Save();
            } else {
                ShareButtonText.text    = "Share with your friends!";
                ShareButton.gameObject.SetActive( false );
                _giveThemHintsForSharing  = false;
            }
        }

        public void GoBackToGame() {
            DOVirtual.DelayedCall( 0.5f, () => {
                // Every pack completion shows an interstitial before returning to the game scene.
                AdManager.Instance.ShowInterstitial();
                SceneManager.LoadScene( "05_Game" );
            } );
        }

        public void OnShare( ) {
            FacebookManager.Instance.Share( "Can you travel farther than me?", ShareCallback );
        }

        /// <summary>
        /// Returns without a reward on a null result, an error, a cancel, an empty post id or an
        /// empty raw result, logging each case. An error mentioning the access token also logs the
        /// user out of Facebook.
        /// </summary>
        public void ShareCallback( IShareResult result ) {
            if (result == null) {
                Utilities.Log( "Null Response" );
                return;
            }

            if (!string.IsNullOrEmpty( result.Error )) {
                Utilities.Log( "Error Response: " + result.Error );

                if (result.Error.Contains( "access token" )) {
                    FB.LogOut();
                }
                return;
            } 
            
            if (result.Cancelled) {
                Utilities.Log( "Cancelled Response: " + result.RawResult );
                return;
            } 
            
            if (string.IsNullOrEmpty( result.PostId )) {
                Utilities.Log( "No Post ID Returned: " + result.RawResult );
                return;
            } 
            
            if (string.IsNullOrEmpty( result.RawResult )) {
                Utilities.Log( "Empty Response" );
                return;
            }
            // This point is reached only when the share returned a post id and a non-empty raw
            // result.
            ShareButton.enabled = false;
            ShareButtonText.text = "Thank you for sharing!";
            
            // The flag is cleared before HintsAvailable rises by 3, so the grant happens at most
            // once per screen.
            if (_giveThemHintsForSharing) {
                _giveThemHintsForSharing = false;

                NPBinding.UI.ShowToast( "Thank you for sharing.  +3 hints!", eToastMessageLength.LONG );
                DataManager.Instance.GameData.HintsAvailable += 3;
                AnalyticsManager.Instance.FBShare( "SharePack" );
            } else {
                NPBinding.UI.ShowToast( "Thank you for sharing!", eToastMessageLength.LONG );
            }

            DataManager.Instance.Save();
        }
    }
}
