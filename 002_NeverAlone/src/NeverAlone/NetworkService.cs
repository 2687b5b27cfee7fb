/*
 * Static facade that forwards every call, property and event subscription to a single
 * NetworkServiceImpl instance. That instance is created lazily, on first use of any member, as a
 * persistent GameObject carrying DefaultNetworkServiceImpl, so even subscribing to an event starts
 * the service.
 */
using System;

using UnityEngine;

namespace NeverAlone
{
    /// <summary>
    /// Network service is a singleton exposing to OnlineManager 
    /// and other classes a means of transport and availability
    /// checking without caring about implementation details.
    /// </summary>
    public class NetworkService
    {
        #region STATIC_EVENTS

        /// <summary>
        /// Add and remove pass straight through to the implementation's event, so the handlers are
        /// stored there rather than in this class.
        /// </summary>
        public static event Action<NetworkRequest> RequestStatusUpdated
        {
            add { impl.RequestStatusUpdated += value; }
            remove { impl.RequestStatusUpdated -= value; }
        }

        public static event Action ConnectionStatusUpdated
        {
            add { impl.ConnectionStatusUpdated += value; }
            remove { impl.ConnectionStatusUpdated -= value; }
        }

        #endregion STATIC_EVENTS

        #region STATIC_IMPLEMENTATION

        private static NetworkServiceImpl m_impl;

        #endregion STATIC_IMPLEMENTATION

        #region STATIC_METHODS

        public static NetworkRequest[] activeRequests
        {
            get
            {
                return impl.activeRequests;
            }
        }

        public static NetworkRequest TrackRequest( string id )
        {
            return impl.TrackRequest( id );
        }

        public static NetworkRequest TrackRequest( string id, float timeout )
        {
            return impl.TrackRequest( id, timeout );
        }

        /// <summary>
        /// Without a callback the implementation throttles the probe. Passing a callback always
        /// starts a probe while the device is reachable.
        /// </summary>
        public static void TestInternetConnection( Action<bool> callback = null )
        {
            impl.TestInternetConnection( callback );
        }

        public static bool hasInternetConnection
        {
            get { return impl.hasInternetConnection; }
        }

        public static NetworkRequestStatusSummary GetRequestStatusSummary()
        {
            return impl.GetRequestStatusSummary();
        }

        #endregion STATIC_METHODS

        #region STATIC_PROPERTIES

        public static NetworkServiceImpl impl
        {
            get
            {
                // Only this getter assigns m_impl, and it does so with a new default
                // implementation the first time any member needs one.
                if( m_impl == null )
                {
                    var implNew = new GameObject( "NetworkService" );
                    var o = implNew.AddComponent<DefaultNetworkServiceImpl>();
                    GameObject.DontDestroyOnLoad( o.gameObject );
                    m_impl = o;
                }

                return m_impl;
            }
        }

        #endregion STATIC_PROPERTIES
    }
}
