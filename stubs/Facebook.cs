// Stand-in for the Facebook SDK (Facebook.Unity), a sign-in and sharing service: a share is
// printed and answered as posted, with a post id of its own and the raw answer.
using System;

namespace Facebook.Unity {
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult {
        string Error { get; }
        bool Cancelled { get; }
        string RawResult { get; }
    }

    public interface IShareResult : IResult {
        string PostId { get; }
    }

    public static class FB {
        private static int _posts;

        public static bool IsLoggedIn { get; private set; } = true;

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null) {
            Console.WriteLine("Share: " + contentTitle);
            var postId = "post-" + ++_posts;
            callback?.Invoke(new ShareResult { PostId = postId, RawResult = "{\"postId\":\"" + postId + "\"}" });
        }

        public static void LogOut() => IsLoggedIn = false;

        private class ShareResult : IShareResult {
            public string Error { get; set; }
            public bool Cancelled { get; set; }
            public string RawResult { get; set; }
            public string PostId { get; set; }
        }
    }
}
