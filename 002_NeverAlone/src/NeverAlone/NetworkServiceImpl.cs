using System;

namespace NeverAlone
{
    /// <summary>
    /// What NetworkService hands on to: request tracking and the internet connection test.
    /// </summary>
    public interface NetworkServiceImpl
    {
        event Action<NetworkRequest> RequestStatusUpdated;
        event Action ConnectionStatusUpdated;

        NetworkRequest[] activeRequests { get; }

        NetworkRequest TrackRequest( string id );
        NetworkRequest TrackRequest( string id, float timeout );

        void TestInternetConnection( Action<bool> callback );

        bool hasInternetConnection { get; }

        NetworkRequestStatusSummary GetRequestStatusSummary();
    }
}
