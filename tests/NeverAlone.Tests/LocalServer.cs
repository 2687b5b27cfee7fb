/*
 * The constructor picks a free port, starts an HttpListener on it, and starts a background thread
 * whose loop accepts one request at a time. Tests register bodies with Serve, may Hold one path
 * and Release it, and finally call Dispose. The path table is shared with that thread under a
 * lock, the request count through Interlocked and Volatile, and the hold through a
 * ManualResetEventSlim that starts set. A held GET is written from its own thread, so the loop
 * keeps answering other paths in the meantime.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace NeverAlone.Tests
{
    // A small web server on 127.0.0.1 that a test starts itself: it serves the bytes given for a
    // path (GET, or HEAD for the size alone), 404 for any other path, and counts the requests. A
    // path may be held: its body waits until the test lets it go.
    sealed class LocalServer : IDisposable
    {
        readonly HttpListener m_listener = new HttpListener();
        readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();
        /// <summary>
        /// The event starts set, so a body waits only after Hold resets it.
        /// </summary>
        readonly ManualResetEventSlim m_release = new ManualResetEventSlim(true);
        string m_held;
        int m_requests;

        public LocalServer()
        {
            // Binding port 0 lets the system choose a free port, which the listener takes once the
            // probe has stopped.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Address = "http://127.0.0.1:" + Port;
            m_listener.Prefixes.Add(Address + "/");
            m_listener.Start();
            // IsBackground keeps this thread from holding the test process open.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port { get; private set; }
        public string Address { get; private set; }
        public int Requests { get { return Volatile.Read(ref m_requests); } }

        public void Serve(string path, byte[] bytes)
        {
            // Locked because the serving thread reads the table. A second call for the same path
            // replaces its bytes.
            lock (m_files)
                m_files[path] = bytes;
        }

        public void Hold(string path)
        {
            // Only one path is held at a time, and a later Hold replaces it. The reset makes each
            // held send wait until Release or Dispose.
            m_held = path;
            m_release.Reset();
        }

        public void Release()
        {
            m_release.Set();
        }

        void Serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = m_listener.GetContext();
                }
                catch (Exception)
                {
                    // GetContext throws once Dispose stops or closes the listener, which ends the
                    // loop and the thread.
                    return;
                }
                Interlocked.Increment(ref m_requests);
                byte[] bytes;
                lock (m_files)
                    m_files.TryGetValue(context.Request.Url.AbsolutePath, out bytes);
                HttpListenerResponse response = context.Response;
                try
                {
                    if (bytes == null)
                    {
                        response.StatusCode = 404;
                        response.Close();
                        continue;
                    }
                    // The length is set for HEAD as well, so a size query gets Content-Length and
                    // no body.
                    response.ContentLength64 = bytes.Length;
                    if (context.Request.HttpMethod != "HEAD")
                    {
                        HttpListenerContext held = context;
                        // A held request is sent from its own thread, so the loop keeps accepting
                        // other requests.
                        if (held.Request.Url.AbsolutePath == m_held)
                            new Thread(() => Send(held.Response, bytes, m_release)) { IsBackground = true }.Start();
                        else
                            Send(response, bytes, null);
                        continue;
                    }
                    response.Close();
                }
                catch (Exception)
                {
                }
            }
        }

        static void Send(HttpListenerResponse response, byte[] bytes, ManualResetEventSlim release)
        {
            try
            {
                if (release != null)
                    release.Wait(10000);
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
            catch (Exception)
            {
            }
        }

        public void Dispose()
        {
            // Setting the event first lets any held send go ahead before the listener stops.
            m_release.Set();
            if (m_listener.IsListening)
                m_listener.Stop();
            m_listener.Close();
        }
    }
}
