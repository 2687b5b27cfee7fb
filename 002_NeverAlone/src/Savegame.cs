/// <summary>
/// Plain data record for one saved game: slot, name, zone, checkpoint and time text.
/// </summary>
public class SaveGame
{
	public int m_id;

	public int m_slot;

	public string m_name;

	public int m_zoneId;

	public int m_checkpointIndex;

	public string m_time;
}
