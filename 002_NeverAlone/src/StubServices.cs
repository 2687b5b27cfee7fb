/// <summary>
///  Provides a stub implementation of the SystemServices object.
/// </summary>
public class StubServices : SystemServices
{

    /// <summary>
    /// Default constructor.
    /// </summary>
    public StubServices()
        : base()
    {
    }
}
