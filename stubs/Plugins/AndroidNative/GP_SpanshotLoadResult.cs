// Stand-in for Stan's Android Native GP_SpanshotLoadResult (the plug-in's spelling): the outcome
// of saving or loading a snapshot.
public class GP_SpanshotLoadResult
{
    readonly bool m_succeeded;
    readonly string m_message;
    readonly GP_Snapshot m_snapshot;

    public GP_SpanshotLoadResult(bool succeeded, string message, GP_Snapshot snapshot)
    {
        m_succeeded = succeeded;
        m_message = message;
        m_snapshot = snapshot;
    }

    public bool IsSucceeded { get { return m_succeeded; } }
    public string Message { get { return m_message; } }
    public GP_Snapshot Snapshot { get { return m_snapshot; } }
}
