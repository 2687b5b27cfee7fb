/// <summary>
/// Provides the platform's input system. The platform factory's choice is taken on every platform,
/// as SystemServicesFactory does for the services.
/// </summary>
public class InputSystemFactory
{
    public static InputSystemBase CreateInputSystem()
    {
        return BELVONIAFactory.GetInputSystem();
    }
}
