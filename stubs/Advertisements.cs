// Stand-in for the Unity Ads service (UnityEngine.Advertisements): nothing is shown; each call
// prints what it would show, and a shown ad finishes unless a test has set another result.
using System;

namespace UnityEngine.Advertisements {
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement {
        /// <summary>What the next shown ad answers; only tests set it.</summary>
        public static ShowResult NextResult = ShowResult.Finished;

        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId) => Show(placementId, null);

        public static void Show(string placementId, ShowOptions options) {
            Console.WriteLine("Ad: " + placementId);
            options?.resultCallback?.Invoke(NextResult);
        }

        public static class Banner {
            public static bool isShowing { get; private set; }

            public static void Show(string placementId) {
                if (!isShowing) {
                    Console.WriteLine("Banner: " + placementId);
                }
                isShowing = true;
            }

            public static void Hide() => isShowing = false;
        }
    }
}
