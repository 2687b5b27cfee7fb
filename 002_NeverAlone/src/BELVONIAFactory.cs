/*
 * Static factory for this build's services: simple system services, virtual gamepad input, Android
 * DLC and JSON gamestate serialization, with a new instance on each call.
 */
using Miviro.Engine.Bll;
using MIVIRO;
using NeverAlone.Mobile;

public class BELVONIAFactory
{
	public static SystemServices GetSystemService() {
		return new SimpleServices();
	}

	public static InputSystemBase GetInputSystem() {
		return new VirtualGamepadInputSystem();
	}

	public static DlcService CreateDlcService()
	{
		return new FPLDLCAndroidService();
	}

	public static GamestateSerializer CreateGamestateSerializer()
	{
		return new JSONSerializer();
	}
}
