using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using UnityEngine;

/// <summary>
/// UDP transport for the remote console and the stats client: one socket on the given port that
/// receives JSON datagrams and sends text to any end point, broadcasts included.
/// </summary>
public class NetworkService
{
    public delegate void OnReceiveData( ref JSONObject obj, IPEndPoint endPoint );

    private UdpClient m_client = null;
    private OnReceiveData m_onReceive = null;

    /// <summary>
    /// Binds the socket to the port on every local address and starts listening. Each datagram is
    /// parsed as JSON and handed to onReceive on the socket's thread, not the main thread, so the
    /// callers lock what they share. A port already taken is logged and leaves the service
    /// without a socket.
    /// </summary>
    public void Initialize( int port, OnReceiveData onReceive )
    {
        m_onReceive = onReceive;
        try
        {
            m_client = new UdpClient( port );
            m_client.EnableBroadcast = true;
            m_client.BeginReceive( OnReceive, m_client );
        }
        catch ( SocketException e )
        {
            Debug.LogError( "NetworkService: cannot listen on port " + port + ": " + e.Message );
            m_client = null;
        }
    }

    public void Send( string text, IPEndPoint endPoint )
    {
        if ( m_client == null )
        {
            return;
        }
        byte[] data = Encoding.UTF8.GetBytes( text );
        m_client.Send( data, data.Length, endPoint );
    }

    /// <summary>
    /// Takes one datagram, asks for the next, then hands this one on. A closed socket ends the
    /// loop.
    /// </summary>
    private void OnReceive( IAsyncResult result )
    {
        UdpClient client = (UdpClient)result.AsyncState;
        IPEndPoint endPoint = new IPEndPoint( IPAddress.Any, 0 );
        byte[] data;
        try
        {
            data = client.EndReceive( result, ref endPoint );
            client.BeginReceive( OnReceive, client );
        }
        catch ( ObjectDisposedException )
        {
            return;
        }
        catch ( SocketException )
        {
            return;
        }

        // Off the main thread nothing else would report a fault, so it is logged here.
        try
        {
            JSONObject obj = new JSONObject( Encoding.UTF8.GetString( data ) );
            if ( m_onReceive != null )
            {
                m_onReceive( ref obj, endPoint );
            }
        }
        catch ( Exception e )
        {
            Debug.LogException( e );
        }
    }
}
