using UnityEngine;


/// <summary>
/// An online service that doesn't post data anywhere nor does any actual networking.
/// </summary>
public class StubOnlineService : OnlineService
{
    public StubOnlineService()
        : base()
    {
    }
}
