/*
 * Chooses the serializer that saves game state. Demo builds get a non-persistent one, then any
 * serializer BELVONIAFactory supplies is used, then JSON on Windows and macOS players and editors,
 * and a stub everywhere else.
 */
using UnityEngine;

public class GamestateSerializerFactory
{
	public GamestateSerializerFactory()
	{
	}

	public static GamestateSerializer CreateGamestateSerializer()
	{
		if (MIVIRO.Build.DemoBuild)
		{
			return new NonPersistentSerializer();
		}
		GamestateSerializer gamestateSerializer = BELVONIAFactory.CreateGamestateSerializer();
		// A non-null result from BELVONIAFactory wins over the platform check below.
		if (gamestateSerializer != null)
		{
			return gamestateSerializer;
		}
		RuntimePlatform platform = Application.platform;
		if (platform != RuntimePlatform.OSXEditor && platform != RuntimePlatform.OSXPlayer && platform != RuntimePlatform.WindowsEditor && platform != RuntimePlatform.WindowsPlayer)
		{
			return new StubSerializer();
		}
		return new JSONSerializer();
	}

	public static GamestateSerializer CreateNonPersistentGamestateSerializer()
	{
		return new NonPersistentSerializer();
	}
}
