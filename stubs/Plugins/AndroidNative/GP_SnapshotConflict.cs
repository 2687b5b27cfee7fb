// Stand-in for Stan's Android Native GP_SnapshotConflict: the local and the server's snapshot of
// one save; Resolve keeps the one chosen.
public class GP_SnapshotConflict
{
    readonly GP_Snapshot m_snapshot;
    readonly GP_Snapshot m_conflicting;

    public GP_SnapshotConflict(GP_Snapshot snapshot, GP_Snapshot conflictingSnapshot)
    {
        m_snapshot = snapshot;
        m_conflicting = conflictingSnapshot;
    }

    public GP_Snapshot Snapshot { get { return m_snapshot; } }
    public GP_Snapshot ConflictingSnapshot { get { return m_conflicting; } }

    // Host/test (not the plug-in's): the snapshot that Resolve chose, or null.
    public GP_Snapshot Resolved { get; private set; }

    public void Resolve(GP_Snapshot snapshot) { Resolved = snapshot; }
}
