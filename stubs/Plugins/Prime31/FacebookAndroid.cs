// Stand-in for Prime31's FacebookAndroid: a local Facebook session that reaches no server. A login
// asks the user for permissions; a host or test plays the user's part with CompleteLogin or
// FailLogin. A login while the session is open is a reauthorization. Share dialogs are kept in
// Shares.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class FacebookAndroid
    {
        static bool s_initialized;
        static bool s_sessionValid;
        static readonly List<object> s_permissions = new List<object>();
        static string[] s_asked;
        static readonly List<Dictionary<string, object>> s_shares = new List<Dictionary<string, object>>();

        static FacebookAndroid() { Engine.Resetting += Reset; }

        public static void init(bool printDebugOutput) { s_initialized = true; }

        public static void loginWithPublishPermissions(string[] permissions)
        {
            if (!s_initialized)
            {
                Debug.LogError("FacebookAndroid: init was not called");
                return;
            }
            s_asked = permissions;
        }

        public static void logout()
        {
            s_sessionValid = false;
            s_permissions.Clear();
        }

        public static bool isSessionValid() { return s_sessionValid; }

        public static List<object> getSessionPermissions() { return new List<object>(s_permissions); }

        public static void showFacebookShareDialog(Dictionary<string, object> parameters)
        {
            s_shares.Add(new Dictionary<string, object>(parameters));
        }

        // ---- host/test: the user's part (not Prime31's) ----

        // The permissions of the login that waits for the user, or null.
        public static string[] PermissionsAsked { get { return s_asked; } }
        public static List<Dictionary<string, object>> Shares { get { return s_shares; } }

        // The user grants the permissions asked for.
        public static void CompleteLogin()
        {
            if (s_asked == null)
                return;
            bool reauthorization = s_sessionValid;
            foreach (string p in s_asked)
                if (!s_permissions.Contains(p))
                    s_permissions.Add(p);
            s_asked = null;
            s_sessionValid = true;
            if (reauthorization)
                FacebookManager.OnReauthorizationSucceeded();
            else
                FacebookManager.OnSessionOpened();
        }

        // The user declines, or the login fails.
        public static void FailLogin(string message)
        {
            if (s_asked == null)
                return;
            s_asked = null;
            if (s_sessionValid)
                FacebookManager.OnReauthorizationFailed(new P31Error(message));
            else
                FacebookManager.OnLoginFailed(new P31Error(message));
        }

        static void Reset()
        {
            s_initialized = false;
            s_sessionValid = false;
            s_permissions.Clear();
            s_asked = null;
            s_shares.Clear();
        }
    }
}
