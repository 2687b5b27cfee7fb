// Stand-in for Stan's Android Native GooglePlayConnection: the sign-in to Google Play services,
// which reaches no server. Connect waits for the user, whose part a host or test plays with
// CompleteConnect, FailConnect or Disconnect.
using System;
using UnityEngine;

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    static GPConnectionState s_state = GPConnectionState.STATE_DISCONNECTED;

    public static event Action ActionPlayerConnected;
    public static event Action ActionPlayerDisconnected;

    static GooglePlayConnection() { Engine.Resetting += Reset; }

    public static GPConnectionState State { get { return s_state; } }

    public void Connect()
    {
        if (s_state == GPConnectionState.STATE_DISCONNECTED)
            s_state = GPConnectionState.STATE_CONNECTING;
    }

    // ---- host/test: the user's part (not the plug-in's) ----

    // The user signs in to the connection that waits.
    public static void CompleteConnect()
    {
        if (s_state != GPConnectionState.STATE_CONNECTING)
            return;
        s_state = GPConnectionState.STATE_CONNECTED;
        if (ActionPlayerConnected != null)
            ActionPlayerConnected();
    }

    // The user cancels the sign-in, or it fails.
    public static void FailConnect()
    {
        if (s_state == GPConnectionState.STATE_CONNECTING)
            s_state = GPConnectionState.STATE_DISCONNECTED;
    }

    // The user signs out.
    public static void Disconnect()
    {
        if (s_state != GPConnectionState.STATE_CONNECTED)
            return;
        s_state = GPConnectionState.STATE_DISCONNECTED;
        if (ActionPlayerDisconnected != null)
            ActionPlayerDisconnected();
    }

    static void Reset()
    {
        s_state = GPConnectionState.STATE_DISCONNECTED;
        ActionPlayerConnected = null;
        ActionPlayerDisconnected = null;
    }
}
