using Facebook.Unity;

namespace EVDARIA.WordTraveler {
    /// <summary>
    /// Shares a message on Facebook and hands the answer to the caller.
    /// </summary>
    public class FacebookManager : Singleton<FacebookManager> {
        public void Share(string message, FacebookDelegate<IShareResult> callback) {
            FB.ShareLink(contentTitle: message, callback: callback);
        }
    }
}
