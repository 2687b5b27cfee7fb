// Stand-in for Prime31's TwitterManager: the events that the Twitter plug-in raises when a login
// or the tweet sheet ends.
using System;

namespace Prime31
{
    public static class TwitterManager
    {
        public static event Action<string> loginSucceededEvent;
        public static event Action<string> loginFailedEvent;
        public static event Action<bool> tweetSheetCompletedEvent;

        internal static void OnLoginSucceeded(string username) { if (loginSucceededEvent != null) loginSucceededEvent(username); }
        internal static void OnLoginFailed(string error) { if (loginFailedEvent != null) loginFailedEvent(error); }

        static TwitterManager() { UnityEngine.Engine.Resetting += Reset; }

        static void Reset()
        {
            loginSucceededEvent = null;
            loginFailedEvent = null;
            tweetSheetCompletedEvent = null;
        }
    }
}
