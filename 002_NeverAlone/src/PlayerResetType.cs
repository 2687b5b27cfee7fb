/// <summary>
/// Who a soft reset kills: the girl, the fox, or the player in control; DeathActive kills nobody
/// and only reverts to the checkpoint.
/// </summary>
public enum PlayerResetType
{
	DeathActive,
	DeathGirl,
	DeathFox,
	DeathCurrentPlayer,
}
