using UnityEngine.Advertisements;

namespace EVDARIA.WordTraveler {
    /// <summary>
    /// Shows the banner on the packs and levels screens and an interstitial between levels.
    /// </summary>
    public class AdManager : Singleton<AdManager> {
        private const string BANNER = "banner";
        private const string INTERSTITIAL = "video";

        public void ShowBanner() {
            Advertisement.Banner.Show(BANNER);
        }

        public void HideBanner() {
            Advertisement.Banner.Hide();
        }

        public void ShowInterstitial() {
            if (Advertisement.IsReady(INTERSTITIAL)) {
                Advertisement.Show(INTERSTITIAL);
            }
        }
    }
}
