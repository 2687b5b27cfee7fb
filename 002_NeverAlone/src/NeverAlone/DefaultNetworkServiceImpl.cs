/*
 * Keeps a list of timed network requests and a cached connectivity flag behind the static
 * NetworkService facade. Callers get a request from TrackRequest and report progress and outcome
 * on it; each status change is rebroadcast through RequestStatusUpdated, and a finished request is
 * dropped from the list. Update scans for expired deadlines only after the earliest known one has
 * passed. Connectivity comes from device reachability plus an HTTP probe coroutine, and whenever
 * the flag is set to false every pending request is failed.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

namespace NeverAlone
{
    /// <summary>
    /// The base NetworkServiceImpl implementation.
    /// </summary>
	public class DefaultNetworkServiceImpl : MonoBehaviour, NetworkServiceImpl
	{
        #region IMPLEMENTATION_FIELDS

        /// <summary>
        /// Seconds DoHTTPTest waits on each probe URL before counting that URL as failed.
        /// </summary>
        public static float DEFAULT_TEST_CONNECTION_TIMEOUT = 20f;
        public static string[] TEST_URLS = new string[] { "http://www.google.com" };
        /// <summary>
        /// When true, probes send a form post carrying the cache-busting field instead of adding it
        /// to the URL.
        /// </summary>
        public static bool USE_POST_WHEN_TESTING = false;
        /// <summary>
        /// Minimum number of seconds between probes started without a callback.
        /// </summary>
        public static float DEFAULT_MIN_TEST_INTERVAL = 1f;
        /// <summary>
        /// Timeout used by TrackRequest(id). A timeout of zero or less never expires.
        /// </summary>
        public static float DEFAULT_TIMEOUT = 30f;

        /// <summary>
        /// Holds the last probe or reachability result, not a live reading. Only
        /// UpdateConnectionStatus changes it.
        /// </summary>
        private bool m_hasInternetConnection;

        // timeout checks

        private float m_nextCheckTimeoutsTime = float.MaxValue;

        #endregion IMPLEMENTATION_FIELDS

        #region IMPLEMENTATION_FIELDS_COLLECTIONS

        /// <summary>
        /// A request stays here only while IN_PROGRESS. A change to FAILED, SUCCEEDED or CANCELLED
        /// removes it through OnRequestStatusUpdated.
        /// </summary>
        private List<ManagedNetworkRequest> m_activeRequests = new List<ManagedNetworkRequest>();

        #endregion IMPLEMENTATION_FIELDS_COLLECTIONS
        
        #region IMPLEMENTATION_EVENTS

        public event Action<NetworkRequest> RequestStatusUpdated;

        public event Action ConnectionStatusUpdated;

        #endregion IMPLEMENTATION_EVENTS

        #region IMPLEMENTATION_EVENT_HANDLERS

        /// <summary>
        /// Reset and Awake both mark the object to persist, so a component added by hand in a scene
        /// also survives scene loads.
        /// </summary>
        private void Reset()
        {
            GameObject.DontDestroyOnLoad( gameObject ); 
        }

        private void Awake()
        {
            GameObject.DontDestroyOnLoad( gameObject ); 
        }

        #endregion IMPLEMENTATION_EVENT_HANDLERS

        #region IMPLEMENTATION_METHODS

        /// <summary>
        /// Builds a new array on each call, so callers can iterate it while requests are being
        /// removed.
        /// </summary>
        public NetworkRequest[] activeRequests
        {
            get
            {
                List<NetworkRequest> requests = new List<NetworkRequest>();
                foreach( NetworkRequest r in m_activeRequests )
                    requests.Add( r );

                return requests.ToArray();
            }
        }

        public NetworkRequest TrackRequest( string id )
        {
            return TrackRequest( id, DEFAULT_TIMEOUT );
        }

        /// <summary>
        /// Registers a new IN_PROGRESS request, moves the next timeout scan earlier if this
        /// deadline is the soonest, and announces the request. If the device reports no
        /// reachability, CheckInternetReachability fails every active request, this one included,
        /// so the caller gets back a request that is already FAILED and off the list. If the device
        /// is reachable but the stored flag is false, a throttled probe is requested.
        /// </summary>
        public NetworkRequest TrackRequest( string id, float timeout )
        {
            ManagedNetworkRequest managed = new ManagedNetworkRequest( id, timeout );
            m_activeRequests.Add( managed );

            if( m_nextCheckTimeoutsTime > managed.timeoutTime )
                m_nextCheckTimeoutsTime = managed.timeoutTime;

            managed.StatusUpdated += OnRequestStatusUpdated;
            DispatchRequestStatusUpdate( managed );

            if( CheckInternetReachability() )
            {
                if( !hasInternetConnection )
                    TestInternetConnection( null );
            }

            return managed;
        }

        private void Update()
        {
            // periodic checks
            CheckTimeouts();
        }

        private void CheckTimeouts()
        {
            // Uses unscaled time so that timeouts keep counting when Time.timeScale is slowed or
            // zero.
            float t = Time.unscaledTime;

            // Skips the scan on most frames. The full pass runs only after the earliest known
            // deadline has passed, and it then recomputes the earliest deadline among the requests
            // that did not time out.
            if( t > m_nextCheckTimeoutsTime )
            {
                float next = float.MaxValue;
                m_nextCheckTimeoutsTime = float.MaxValue;

                if( m_activeRequests.Count > 0 )
                {
                    // DO NOT call list.remove() during this iteration, it will malfunction!
                    for( int i = m_activeRequests.Count - 1; i >= 0; i-- )
                    {
                        // A timeout calls back through OnRequestStatusUpdated, which removes the
                        // request and may start a connection test that fails others. The list can
                        // therefore shrink by more than one entry in a single step, and this guard
                        // skips indexes that no longer exist.
                        if( i >= m_activeRequests.Count )
                            continue;

                        // CheckTimeout() will failed() and set a state
                        if( !m_activeRequests[i].CheckTimeout( t ) )
                        {
                            // did not timeout, compare again, might be lowest
                            if( m_activeRequests[i].timeoutTime < next )
                                next = m_activeRequests[i].timeoutTime;
                        }
                    }
                }

                // reset next target check time after all requests have been checked
                if( next < m_nextCheckTimeoutsTime )
                    m_nextCheckTimeoutsTime = next;
            }
        }

        /// <summary>
        /// Probes only when the device is reachable. A caller that passes a callback always starts
        /// a probe and is answered when it finishes. Calls without a callback start at most one
        /// probe per DEFAULT_MIN_TEST_INTERVAL seconds; otherwise they rebroadcast the stored
        /// status, which, if false, fails every active request. When the device is unreachable, the
        /// callback receives false at once.
        /// </summary>
        public void TestInternetConnection( Action<bool> callback )
        {
            if( CheckInternetReachability() )
            {
                if( callback != null || Time.unscaledTime > nextAllowedTestTime )
                {
                    nextAllowedTestTime = Time.unscaledTime + DEFAULT_MIN_TEST_INTERVAL;
                    StartCoroutine( DoHTTPTest( DEFAULT_TEST_CONNECTION_TIMEOUT, callback ) );
                }
                else
                {
                    // ignore calls while in test delay (if they're not demanding a callback), but update status
                    UpdateConnectionStatus( hasInternetConnection );
                    if( callback != null )
                        callback( hasInternetConnection );
                }
            }
            else
            {
                if( callback != null )
                    callback( false );
            }
        }

        /// <summary>
        /// A lost reachability also counts as a status update, so every active request is failed.
        /// </summary>
        private bool CheckInternetReachability()
        {
            if( Application.internetReachability == NetworkReachability.NotReachable )
            {
                UpdateConnectionStatus( false );
                return false;
            }

            return true;
        }

        /// <summary>
        /// Tries each URL in order and stops at the first one that downloads without error. GET
        /// probes get a cache-busting query: a URL ending in .com or .net first gains a trailing
        /// slash, then "?" is added if the URL has none, or "&amp;" if it already has parameters,
        /// followed by cb= and the current tick count.
        /// </summary>
        private IEnumerator DoHTTPTest( float timeout, Action<bool> callback )
        {
            bool testedSuccess = false;
            foreach( string u in TEST_URLS )
            {
                string url = u;
                float timeoutTime = Time.unscaledTime + timeout;

                WWW testwww = null;

                if( USE_POST_WHEN_TESTING )
                {
                    WWWForm cacheBust = new WWWForm();
                    cacheBust.AddField( "cb", DateTime.Now.Ticks.ToString() );
                    testwww = new WWW( url, cacheBust );
                }
                else
                {
                    // give barebones server some form of routing available
                    if( url.EndsWith( ".com" ) || url.EndsWith( ".net" ) )
                        url += "/";

                    // cachebust
                    if( !url.Contains( "?" ) )
                        url += "?";
                    
                    if( !url.EndsWith( "?" ) )
                        url += "&";

                    url += string.Format( "cb={0}", DateTime.Now.Ticks.ToString() );

                    testwww = new WWW( url );
                }

                // Polls once per frame. A download still unfinished when the timeout passes counts
                // as a failure for that URL, and the next URL is tried.
                while( !testwww.isDone && Time.unscaledTime < timeoutTime )
                    yield return new WaitForEndOfFrame();

                if( !testwww.isDone || !string.IsNullOrEmpty( testwww.error ) )
                {
                    testedSuccess = false;
                }
                else
                {
                    testedSuccess = true;
                    break;
                }
            }

            // Applied once, after the loop ends. An empty TEST_URLS list reports no connection.
            UpdateConnectionStatus( testedSuccess );

            if( callback != null )
                callback( hasInternetConnection );
        }

        #endregion IMPLEMENTATION_METHODS

        #region IMPLEMENTATION_PROPERTIES

        /// <summary>
        /// Starts at 0, so the first test without a callback is not delayed.
        /// </summary>
        private float nextAllowedTestTime
        {
            get;
            set;
        }

        public bool hasInternetConnection
        {
            get
            {
                return m_hasInternetConnection;
            }
            
            private set
            {
                m_hasInternetConnection = value;
            }
        }

        /// <summary>
        /// Raises ConnectionStatusUpdated even when the value has not changed.
        /// </summary>
        private void UpdateConnectionStatus( bool hasConnection )
        {
            hasInternetConnection = hasConnection;

            if( ConnectionStatusUpdated != null )
                ConnectionStatusUpdated();

            // no connection, failed pending requests
            if( !hasInternetConnection )
            {
                if( m_activeRequests.Count > 0 )
                {
                    // DO NOT call list.remove() during this iteration, it will malfunction!
                    for( int i = m_activeRequests.Count - 1; i >= 0; i-- )
                    {
                        // Each Failed call can remove entries through the status callback, so the
                        // index is checked against the current count.
                        if( i < m_activeRequests.Count )
                            m_activeRequests[i].Failed();
                    }
                }
            }
        }

        /// <summary>
        /// Walks the live list. Requests leave it as soon as their status changes, so IN_PROGRESS
        /// is the status mostly counted.
        /// </summary>
        public NetworkRequestStatusSummary GetRequestStatusSummary()
        {
            var summary = new NetworkRequestStatusSummary();
            
            foreach( NetworkRequest r in m_activeRequests )
            {
                switch( r.status )
                {
                    case NetworkRequestStatus.IN_PROGRESS:
                        summary.countInProgress++;
                        break;

                    case NetworkRequestStatus.FAILED:
                        summary.countFailed++;
                        break;
                        
                    case NetworkRequestStatus.SUCCEEDED:
                        summary.countSuccess++;
                        break;
                }
            }

            return summary;
        }

        #endregion IMPLEMENTATION_PROPERTIES

        #region IMPLEMENTATION_EVENT_HANDLERS

        /// <summary>
        /// Listeners hear the final status before the request leaves the list. A failure also
        /// triggers a throttled connection test, and if that test reports no connection, the other
        /// pending requests are failed too.
        /// </summary>
        private void OnRequestStatusUpdated( NetworkRequest r )
        {
            DispatchRequestStatusUpdate( r );

            switch( r.status )
            {
                case NetworkRequestStatus.FAILED:
                    {
                        // remove, check connection
                        RemoveRequest( r );

                        TestInternetConnection( null );
                    }
                    break;

                case NetworkRequestStatus.SUCCEEDED:
                    {
                        // remove
                        RemoveRequest( r );
                    }
                    break;
                    
                case NetworkRequestStatus.CANCELLED:
                    {
                        // remove
                        RemoveRequest( r );
                    }
                    break;
            }
        }

        #endregion IMPLEMENTATION_EVENT_HANDLERS

        #region IMPLEMENTATION_UTILITY

        private void DispatchRequestStatusUpdate( NetworkRequest r )
        {
            if( RequestStatusUpdated != null )
                RequestStatusUpdated( r );
        }

        /// <summary>
        /// Scans the whole list backward so that every reference to r is removed, not only the
        /// first.
        /// </summary>
        private void RemoveRequest( NetworkRequest r )
        {
            for( int i = m_activeRequests.Count - 1; i >= 0; i-- )
            {
                if( m_activeRequests[i] == r )
                    m_activeRequests.RemoveAt( i );
            }
        }
        
        #endregion IMPLEMENTATION_UTILITY

        #region IMPLEMENTATION_NESTED_CLASSES

        /// <summary>
        /// Per-request record holding an id, a start time, a status, and a deadline that moves
        /// later whenever reported progress increases. The owner reports outcomes by calling
        /// Succeeded, Cancelled, Failed or UpdateProgress, and each actual status change raises
        /// StatusUpdated.
        /// </summary>
        public class ManagedNetworkRequest : NetworkRequest
        {
            public ManagedNetworkRequest( string id, float timeout )
            {
                requestId = id;
                
                // Must be set before ResetTimeout, which reads it to compute timeoutTime.
                this.timeout = timeout;
                
                this.timeStart = Time.unscaledTime;
                
                ResetTimeout();

                // The starting status is assigned directly, so no StatusUpdated event is raised
                // for it; TrackRequest announces the new request itself.
                this.status = NetworkRequestStatus.IN_PROGRESS;
            }

            public event Action<NetworkRequest> StatusUpdated;
            
            public string requestId
            {
                get;
                private set;
            }
            
            public NetworkRequestStatus status
            {
                get;
                private set;
            }
            
            public float timeStart
            {
                get;
                private set;
            }
            
            public float timeoutTime
            {
                get;
                private set;
            }

            public float timeActive
            {
                get
                {
                    return Time.unscaledTime - this.timeStart;
                }
            }

            public bool didTimeout
            {
                get;
                private set;
            }

            /// <summary>
            /// The comparison is strictly greater, so a request checked exactly at its deadline
            /// survives this check.
            /// </summary>
            public bool CheckTimeout( float t )
            {
                // have we timed out?
                if( t > timeoutTime )
                {
                    didTimeout = true;

                    if( Logging.logWarnings )
                        Debug.LogWarning( "[" + Time.unscaledTime + "] request TIMEOUT id=" + requestId + ", start=" + timeStart );

                    UpdateStatus( NetworkRequestStatus.FAILED );

                    return true;
                }

                return false;
            }

            private float timeout
            {
                get;
                set;
            }

            private float progress
            {
                get;
                set;
            }

            /// <summary>
            /// Only forward progress extends the deadline. Reports of 0.4 and then 0.3 reset it
            /// once, and the 0.3 is ignored. The service's cached next-scan time is not changed
            /// here, so the new deadline is picked up at the next scan.
            /// </summary>
            public void UpdateProgress( float pct )
            {
                if( pct > progress )
                {
                    ResetTimeout();

                    progress = pct;
                }
            }

            public void Succeeded()
            {
                UpdateStatus( NetworkRequestStatus.SUCCEEDED );
            }
            
            public void Cancelled()
            {
                UpdateStatus( NetworkRequestStatus.CANCELLED );
            }
            
            public void Failed()
            {
                if( Logging.logWarnings )
                    Debug.LogWarning( "[" + Time.unscaledTime + "] " + GetType() + " request FAILED id=" + requestId + ", start=" + timeStart );

                UpdateStatus( NetworkRequestStatus.FAILED );
            }

            /// <summary>
            /// A timeout of 30 at unscaled time 100 gives a deadline of 130. A timeout of zero or
            /// less gives float.MaxValue, which CheckTimeout never exceeds.
            /// </summary>
            private void ResetTimeout()
            {
                if( timeout > 0f )
                    timeoutTime = Time.unscaledTime + timeout;
                else
                    timeoutTime = float.MaxValue;
            }

            /// <summary>
            /// Setting the status it already has raises no event, so, for example, Failed after a
            /// timeout failure only logs.
            /// </summary>
            private void UpdateStatus( NetworkRequestStatus s )
            {
                if( status != s )
                {
                    status = s;

                    if( StatusUpdated != null )
                        StatusUpdated( this );
                }
            }

            override public string ToString()
            {
                return "[NetworkRequest id=" + requestId + ", status=" + status + ", time=" + timeActive + "]";
            }
        }

        #endregion IMPLEMENTATION_NESTED_CLASSES
	}

    /// <summary>
    /// Summary of NetworkReqeust states.
    /// </summary>
    public struct NetworkRequestStatusSummary
    {
        public int countInProgress;
        public int countFailed;
        public int countSuccess;
        
        /// <summary>
        /// Has no counter for CANCELLED, so cancelled requests are not part of the total.
        /// </summary>
        public int countTotal
        {
            get
            {
                return countInProgress + countFailed + countSuccess;
            }
        }

        override public string ToString()
        {
            return "[NetworkRequestStatusSummary inProgress=" + countInProgress + ", success=" + countSuccess + ", failed=" + countFailed + ", total=" + countTotal + "]";
        }
    }
}
