/// <summary>
/// The profile and storage notifications that SaveLoadManager listens for, valued as the
/// SystemConstants codes that carry them: a loaded profile (ProfileLoaded) is the device whose
/// storage the save system reads from. The player-select and storage-device prompts belong to a
/// console's range.
/// </summary>
public enum SystemNotificationType : uint
{
	ProfileSignedIn = SystemConstants.UserSignedIn,
	ProfileSignedOut = SystemConstants.UserSignedOut,
	DeviceConnected = SystemConstants.ProfileLoaded,
	SaveSerializationFailure = SystemConstants.ProfileSaveFailed,
	SuspensionDenied = SystemConstants.ProfileSaveFailedNoFreeSpace,
	LoadDeserializationFailure = SystemConstants.ProfileLoadFailedCorrupt,
	InputChanged = SystemConstants.InputSettingsChanged,
	ProfileSelectPlayer = SystemConstants.XBOXONE_CONSTANTS_RANGE_START,
	ProfileSelectPlayerCanceled,
	ProfileSelectPlayerFailed,
	ProfileSelectPlayerSuccess,
	StorageDevice,
}
