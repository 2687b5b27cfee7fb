/*
 * Runs a background UDP client that finds a stats server by broadcasting Browse requests and then
 * forwards queued messages to it. Connect starts one worker thread running DoWork. That thread
 * owns a NetworkService bound to port 36010 and ticks a two-state machine about once a second.
 * Incoming packets reach OnReceiveDatafn, which hands them to the current state: BrowseState
 * records the responder as the server, and ReportingState turns shutdown and reset commands into
 * flags on the shared NetworkContext. Game code calls Send, which only enqueues; the worker drains
 * the queue on its next pass.
 */
using UnityEngine;

using System.Net;
using System.Threading;
using System;

public class DevStatClient
{
    /// <summary>
    /// This object is shared by the worker loop, the state machine and the receive callback. Flags
    /// set by incoming commands are read by DoWork on its next iteration.
    /// </summary>
    public class NetworkContext
    {
        public IPEndPoint server = null;
        public NetworkService client = null;
        public int connectionAttempts = 0;
        public bool forceShutdown = false;
        public bool resetConnection = false;

        public NetworkContext()
        {
            connectionAttempts = 0;
        }
    }

    public class MessageStateMachine : StatemachineBase<ProgramState>
    {
        public MessageStateMachine()
            : base()
        {
        }

        /// <summary>
        /// Runs the base update, then asks the current state for its successor. The enum is
        /// compared as an integer against m_currentState, and only a different value triggers a
        /// switch.
        /// </summary>
        public virtual void Update(ref NetworkContext netCxt)
        {
            base.Update();

            StateBase state;
            if (m_states.TryGetValue(m_currentState, out state))
            {
                MessageStateBase mstate = state as MessageStateBase;
                if (mstate != null)
                {
                    ProgramState nextState = mstate.OnUpdate(ref netCxt);
                    if (System.Convert.ToInt32(nextState) != m_currentState)
                    {
                        ActiveState = nextState;
                    }
                }
            }
        }

        /// <summary>
        /// Routes a received packet to whichever state is current, so the same packet means
        /// different things while browsing and while reporting.
        /// </summary>
        public void HandleMessage(JSONObject obj, ref System.Net.IPEndPoint endPoint, ref NetworkContext netCxt)
        {
            StateBase state;
            if (m_states.TryGetValue(m_currentState, out state))
            {
                MessageStateBase mstate = state as MessageStateBase;
                if (mstate != null)
                {
                    mstate.HandleMessage(obj, ref endPoint, ref netCxt);
                }
            }
        }
    }


    public enum ProgramState
    {
        Browsing = 0,
        Reporting,
    }

    public class MessageStateBase : StateBase
    {
        public MessageStateBase()
            :base()
        {

        }

        /// <summary>
        /// The default stays in Browsing; both subclasses below override it.
        /// </summary>
        public virtual ProgramState OnUpdate(ref NetworkContext netCxt)
        {
            return ProgramState.Browsing;
        }

        public virtual void HandleMessage(JSONObject obj, ref System.Net.IPEndPoint endPoint, ref NetworkContext netCxt)
        {
        }
    }


    public class BrowseState : MessageStateBase
    {
        public BrowseState()
        {

        }

        public override ProgramState OnUpdate(ref NetworkContext netCxt)
        {
            if (netCxt != null && netCxt.client != null)
            {
                // if we have a good net context and socket go ahead and move on, otherwise do nothing
                if (netCxt.server != null)
                {
                    return ProgramState.Reporting;
                }

                DevStatMessages.BrowseMessage msg = new DevStatMessages.BrowseMessage();
                // The Browse request goes to ports 36000 through 36004 on s_browseAddress,
                // repeated on every tick until a server answers.
                for (int i = 0; i < 5; ++i)
                {
                    netCxt.client.Send(msg.ToJSON(), new IPEndPoint(s_browseAddress, 36000 + i));
                }
            }
            return ProgramState.Browsing;
        }

        public override void HandleMessage(JSONObject obj, ref System.Net.IPEndPoint endPoint, ref NetworkContext netCxt)
        {
            if (obj.HasField("command") && obj["command"].str.CompareTo("BrowseResponse") == 0)
            {
                // The sender of a matching reply becomes the server, and the next OnUpdate then
                // moves to Reporting.
                netCxt.server = endPoint;
            }
        }
    }

    public class ReportingState : MessageStateBase
    {
        public ReportingState()
        {

        }

        public override ProgramState OnUpdate(ref NetworkContext netCxt)
        {
            // Reporting never leaves by itself; DoWork forces Browsing again when resetConnection
            // is set.
            return ProgramState.Reporting;
        }

        public override void HandleMessage(JSONObject obj, ref System.Net.IPEndPoint endPoint, ref NetworkContext netCxt)
        {
            if (obj.HasField("command"))
            {
                // Both commands only raise flags; DoWork acts on them at the top of its next loop.
                if (obj["command"].str.CompareTo("ForceShutdown") == 0)
                {
                    netCxt.forceShutdown = true;
                }
                else if (obj["command"].str.CompareTo("ResetConnection") == 0)
                {
                    netCxt.resetConnection = true;
                }
            }
        }
    }


    /// <summary>
    /// Where Browse goes: by default every machine on the network; a host or test may point it at
    /// one machine.
    /// </summary>
    public static IPAddress s_browseAddress = IPAddress.Broadcast;

    /// <summary>
    /// Written by the worker thread and read on the caller's thread through IsConnected, Send and
    /// Disconnect.
    /// </summary>
    private bool connected = false;
    private bool running = false;

    private bool shutdown = false;

    // the thread running the client - only ever have the one thread
    private Thread m_thread;

    // outgoing message queue
    LockFreeQueue<DevStatMessages.Message> m_messageQueue;

    /// <summary>
    /// Created inside DoWork, so it stays null until the worker thread has started.
    /// </summary>
    NetworkContext context = null;

    MessageStateMachine m_programState = null;

    private void DoWork(System.Object data)
    {
        // this is the main body of the client thread - loops until shutdown is set

        LockFreeQueue<DevStatMessages.Message> msgQ = data as LockFreeQueue<DevStatMessages.Message>;

        NetworkService net = new NetworkService();
        net.Initialize(36010, OnReceiveDatafn);

        context = new NetworkContext();
        context.server = null;
        context.client = net;

        int sendFreq = 1000; // 1 second

        while (true)
        {
            // Exit path for Disconnect and for a ForceShutdown command. Clearing running here lets
            // IsRunning report that the thread has finished.
            if (shutdown || context.forceShutdown)
            {
                connected = false;
                running = false;
                return;
            }

            if (context.resetConnection)
            {
                // connection attempts means we are reset when we restart the browsing process
                context.connectionAttempts = 0;
                context.server = null;
                context.resetConnection = false;
                m_programState.ActiveState = ProgramState.Browsing;
            }

            // The client counts as connected once a browse reply has set a server. Until then the
            // attempt counter runs 0 through 9 and passes, so after ten one-second passes with no
            // reply the thread stops with running false.
            if (!connected && context.server != null)
            {
                connected = true;
            }
            else if (!connected && context.connectionAttempts++ >= 10)
            {
                running = false;
                return;
            }

            m_programState.Update(ref context); // don't put any heavy state computation into the threaded process - this needs to be light

            DevStatMessages.Message msg;
            // Every queued message is removed on each pass. While no server is known, the removed
            // messages are discarded rather than kept for later.
            while (msgQ.Dequeue(out msg))
            {
                if (connected && context.server != null)
                {
                    net.Send(msg.ToJSON(), context.server);
                }
            }


           
            Thread.Sleep(sendFreq); // just so we don't spam the network
        }
    }

    public void OnReceiveDatafn(ref JSONObject obj, System.Net.IPEndPoint endPoint)
    {
        // Passes the shared context by reference, so the current state can set the server or the
        // flags on it.
        m_programState.HandleMessage(obj, ref endPoint, ref context);
    }

    private void Shutdown()
    {
        shutdown = true;
    }

    public bool IsRunning
    {
        get { return running; }
    }

    public DevStatClient()
    {
        // Both states are registered and Browsing is chosen before any thread exists, so DoWork
        // starts in the browsing phase.
        m_programState = new MessageStateMachine();
        m_programState.AddState(ProgramState.Browsing, new BrowseState());
        m_programState.AddState(ProgramState.Reporting, new ReportingState());
        m_programState.ActiveState = ProgramState.Browsing;
        m_messageQueue = new LockFreeQueue<DevStatMessages.Message>();
    }

    public void Connect()
    {
        // Restarting while connected first stops the old thread, keeping a single worker.
        if (connected)
        {
            Disconnect();
        }

        // The queue is passed as the thread argument, and DoWork casts it back.
        m_thread = new Thread(DoWork);
        m_thread.Name = "DevStatClient";
        m_thread.Start(m_messageQueue);
        running = true;
    }

    public bool IsConnected
    {
        get { return connected; }
    }

    public void Disconnect()
    {
        // This does nothing unless a server had been found; a thread that is still browsing runs
        // on until it uses up its attempts.
        if (!connected) return;

        Shutdown();
        
        // Waits in 1 ms steps until the worker sees the shutdown flag, which can take up to one
        // send interval of about a second.
        while (m_thread.IsAlive)
        {
            Thread.Sleep(1);
        }

        connected = false;
        running = false;
        // Clearing the flag lets a later Connect start a worker that won't exit at once.
        shutdown = false;
    }

    public void Send(DevStatMessages.Message message)
    {
        // Messages sent before a server is found are dropped, not queued.
        if (!connected) return;
        m_messageQueue.Enqueue(message);
    }
}
