// Stand-in for Prime31's TwitterAndroid: a local Twitter account that reaches no server. The login
// dialog waits for the user, whose part a host or test plays with CompleteLogin or FailLogin; a
// status update made while logged in is kept in Posts.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class TwitterAndroid
    {
        static bool s_initialized;
        static string s_username;
        static bool s_loginDialogShown;
        static readonly List<string> s_posts = new List<string>();

        static TwitterAndroid() { Engine.Resetting += Reset; }

        public static void init(string consumerKey, string consumerSecret, string callbackUrlScheme) { s_initialized = true; }

        public static void showLoginDialog(bool useExternalBrowserForAuthentication)
        {
            if (!s_initialized)
            {
                Debug.LogError("TwitterAndroid: init was not called");
                return;
            }
            s_loginDialogShown = true;
        }

        public static void logout() { s_username = null; }

        public static bool isLoggedIn() { return s_username != null; }

        public static void postStatusUpdate(string status)
        {
            if (!isLoggedIn())
            {
                Debug.LogWarning("TwitterAndroid: postStatusUpdate while logged out");
                return;
            }
            s_posts.Add(status);
        }

        // ---- host/test: the user's part (not Prime31's) ----

        public static bool LoginDialogShown { get { return s_loginDialogShown; } }
        public static List<string> Posts { get { return s_posts; } }

        // The user signs in through the open dialog.
        public static void CompleteLogin(string username)
        {
            if (!s_loginDialogShown)
                return;
            s_loginDialogShown = false;
            s_username = username;
            TwitterManager.OnLoginSucceeded(username);
        }

        // The user cancels the open dialog, or the login fails.
        public static void FailLogin(string error)
        {
            if (!s_loginDialogShown)
                return;
            s_loginDialogShown = false;
            TwitterManager.OnLoginFailed(error);
        }

        static void Reset()
        {
            s_initialized = false;
            s_username = null;
            s_loginDialogShown = false;
            s_posts.Clear();
        }
    }
}
