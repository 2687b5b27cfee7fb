// Stand-in for Stan's Android Native GPConnectionState: the states of the Google Play sign-in.
public enum GPConnectionState
{
    STATE_UNCONFIGURED,
    STATE_DISCONNECTED,
    STATE_CONNECTING,
    STATE_CONNECTED
}
