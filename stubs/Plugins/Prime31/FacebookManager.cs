// Stand-in for Prime31's FacebookManager: the events that the Facebook plug-in raises when a login
// or a reauthorization ends.
using System;

namespace Prime31
{
    public static class FacebookManager
    {
        public static event Action sessionOpenedEvent;
        public static event Action<P31Error> loginFailedEvent;
        public static event Action reauthorizationSucceededEvent;
        public static event Action<P31Error> reauthorizationFailedEvent;

        internal static void OnSessionOpened() { if (sessionOpenedEvent != null) sessionOpenedEvent(); }
        internal static void OnLoginFailed(P31Error error) { if (loginFailedEvent != null) loginFailedEvent(error); }
        internal static void OnReauthorizationSucceeded() { if (reauthorizationSucceededEvent != null) reauthorizationSucceededEvent(); }
        internal static void OnReauthorizationFailed(P31Error error) { if (reauthorizationFailedEvent != null) reauthorizationFailedEvent(error); }

        /// <summary>
        /// Engine's Resetting event clears every handler here; Prime31's static events have no such
        /// hook, so there handlers stay subscribed.
        /// </summary>
        static FacebookManager() { UnityEngine.Engine.Resetting += Reset; }

        static void Reset()
        {
            sessionOpenedEvent = null;
            loginFailedEvent = null;
            reauthorizationSucceededEvent = null;
            reauthorizationFailedEvent = null;
        }
    }
}
