// Stand-in for Stan's Android Native saved-game snapshot (GP_Snapshot) and its metadata
// (GP_SnapshotMeta): the saved bytes, their description and when they were last changed.
public class GP_Snapshot
{
    public byte[] bytes;
    public GP_SnapshotMeta meta = new GP_SnapshotMeta();
}

public class GP_SnapshotMeta
{
    public string Description = "";
    public long LastModifiedTimestamp;
}
