using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Tracks all the users that are currently registered with the system.
/// </summary>
public class SessionManager : GameSystem, IMonoBehaviourProxy
{
    /// <summary>
    /// The master user is always held at list index 0.
    /// </summary>
    public const int INVALID_USER_INDEX = -1;
    public const int MASTER_USER_INDEX = 0;

    /// <summary>
    /// Sent with UserRemoved so listeners know which device left after the user is gone from the
    /// list.
    /// </summary>
    public class UserEventArgs : EventArgs
    {
        private int m_deviceID = SessionManager.INVALID_USER_INDEX;

        public UserEventArgs(int deviceID)
        {
            m_deviceID = deviceID;
        }

        public int DeviceID
        {
            get { return m_deviceID; }
            set { m_deviceID = value; }
        }
    };

    /// <summary>
    /// At most two users; AddUser ignores any beyond this.
    /// </summary>
    private const int MAX_USERS = 2;
    // 1P + 1C

    private List<SessionUser> m_users = new List<SessionUser>();

    private bool m_forceDebugGUI = false;

    MonoBehaviourProxy m_monoBehaviourProxy;

    private ConsoleVariable m_debugSessionMgr;

    public static SessionManager Instance
    {
        get { return Game.Acquire<SessionManager>(); }
    }

    public override void OnStart()
    {
        // add console
        m_debugSessionMgr = new ConsoleVariable("session_debug", 0, VarFlag.Public);
    }

    /// <summary>
    /// Updates every user each frame. The debug proxy exists only while the session_debug console
    /// variable is above zero.
    /// </summary>
    public override void OnUpdate()
    {
        // update the users.
        for (int i = 0; i < m_users.Count; i++)
        {
            m_users[i].Update();
        }

        // For debug log messages when viewing the session manager case over a remote GUI
        if (m_debugSessionMgr.Integer > 0)
        {
            // Check if we need to create a proxy
            if (m_monoBehaviourProxy == null)
            {
                // The proxy forwards GUI calls to OnGUIProxy so the debug window can draw.
                m_monoBehaviourProxy = MonoBehaviourProxy.Create();
                m_monoBehaviourProxy.SetObject(this);
            }
        }
        else
        {
            if (m_monoBehaviourProxy != null)
            {
                MonoBehaviourProxy.Destroy(m_monoBehaviourProxy);
            }
        }
    }

    public int GetUserCount()
    {
        return m_users.Count;
    }

    public bool IsSomeoneSignedIn
    {
        get
        {
            bool fSomeoneSignedIn = false;

            fSomeoneSignedIn = GetUserCount() > 0;

            return fSomeoneSignedIn;
        }
    }

    /// <summary>
    /// Returns the session user that has the id at the specified index.
    /// </summary>
    /// <param name="index">Id of user we are wanting.</param>
    /// <returns>Returns the session user that has the id at the specified index.</returns>
    public SessionUser GetUserAtIndex(int index)
    {
        // Negative or out-of-range indices give null rather than throwing.
        if (index < 0)
        {
            return null;
        }

        return index < m_users.Count ? m_users[index] : null;
    }

    /// <summary>
    /// Returns the index for a specified user ID.
    /// </summary>
    /// <param name="id">Id of user we are wanting.</param>
    /// <returns>Returns the index for the user that has the specified id.</returns>
    public int GetUserIndexById(int id)
    {
        // Returns the first match; because of INVALID_USER_INDEX, -1 means not found.
        for (int i = 0; i < m_users.Count; ++i)
        {
            if (m_users[i].ID == id)
            {
                return i;
            }
        }

        // invalid if we get here.
        return INVALID_USER_INDEX;
    }

    /// <summary>
    /// Returns the index for a specified device ID.
    /// </summary>
    /// <param name="deviceId">Device id of user we are wanting.</param>
    /// <returns>Returns the index for the user that has the specified device id.</returns>
    public int GetUserIndexByDeviceId(int deviceId)
    {
        for (int i = 0; i < m_users.Count; ++i)
        {
            if (m_users[i].DeviceID == deviceId)
            {
                return i;
            }
        }

        // invalid if we get here.
        return INVALID_USER_INDEX;
    }


    /// <summary>
    /// Returns the first sign-in session user - or master player.
    /// </summary>
    /// <returns>Returns the first sign-in session user.</returns>
    public SessionUser GetMasterUser()
    {
        // Null when nobody is in the session.
        if (GetUserCount() < 1)
        {
            return null;
        }

        return m_users[0];
    }

    /// <summary>
    /// Determines whether the user with the specified id is the master user.
    /// </summary>
    /// <param name="id">ID of user to check.</param>
    /// <returns>True if the user is considered the master user, false otherwise.</returns>
    public bool IsMasterUser(int id)
    {
        SessionUser master = GetMasterUser();
        if (master == null)
        {
            return false;
        }

        return master.ID == id;
    }

    public void RefreshUsers()
    {
        for (int i = 0; i < m_users.Count; ++i)
        {
            m_users[i].Refresh();
        }
    }

    /// <summary>
    /// Removes all the users from the session.  NOTE: The master user must be removed last because of the order that listeners are notified!
    /// </summary>
    public void RemoveAllUsers()
    {
        // Remove everyone.   NOTE: The master user must be removed last because of the order that listeners are notified!
        for (int i = m_users.Count - 1; i >= 0; --i)
        {
            int deviceID = m_users[i].DeviceID;
            m_users.RemoveAt(i);

            SystemNotifier.Instance.Notify(SystemConstants.UserRemoved, (uint)i, new UserEventArgs(deviceID));
        }

        Game.Acquire<SystemNotifier>().Notify(SystemConstants.AllUsersRemoved, 0, null);
    }

    /// <summary>
    /// Adds a user to the session
    /// </summary>
    /// <param name="deviceId">The device of the user to add to the session.</param>
    public void AddUser(int deviceId)
    {
        // Adding a device twice does nothing, and so does adding past the limit; neither case
        // sends a notification.
        if (FindUserByDeviceId(deviceId) != null)
        {
            return;
        }

        if (m_users.Count == MAX_USERS)
        {
            return;
        }

        m_users.Add(SessionUserFactory.CreateSessionUser(deviceId));
        SystemNotifier notifier = Game.Acquire<SystemNotifier>();
        if (notifier != null)
        {
            // The subnotification is the new user's index.
            notifier.Notify(SystemConstants.UserAdded, (uint)(m_users.Count - 1), null);
        }
    }

    public SessionUser FindUserByDeviceId(int deviceId)
    {
        for (int i = 0; i < m_users.Count; ++i)
        {
            if (m_users[i].DeviceID == deviceId)
            {
                return m_users[i];
            }
        }

        return null;
    }

    public void RemoveAllUsersExceptMaster()
    {
        // Remove every user after master.
        for (int i = m_users.Count - 1; i > MASTER_USER_INDEX; --i)
        {
            RemoveUserAtIndex(i);
        }
    }

    public void RemoveUserAtIndex(int index)
    {
        // Bad indices are ignored silently.
        if (index < 0 || index >= m_users.Count || index >= MAX_USERS)
        {
            return;
        }

        // Removing the master clears the whole session.
        if (index == MASTER_USER_INDEX)
        {
            RemoveAllUsers();
        }
        else
        {
            int deviceID = m_users[index].DeviceID;
            m_users.RemoveAt(index);
            SystemNotifier notifier = Game.Acquire<SystemNotifier>();
            if (notifier != null)
            {
                notifier.Notify(SystemConstants.UserRemoved, (uint)index, new UserEventArgs(deviceID));
            }
        }
    }

    public void RemoveUserByID(int id)
    {
        RemoveUserByID(id, true);
    }

    /// <summary>
    /// Removing the master clears everyone and always notifies, whatever notifyListeners says.
    /// </summary>
    public void RemoveUserByID(int id, bool notifyListeners)
    {
        // remove the participant (user).
        for (int i = m_users.Count - 1; i >= 0; --i)
        {
            if (m_users[i].ID == id)
            {
                if (i == 0)
                    RemoveAllUsers();
                else
                {
                    int deviceID = m_users[i].DeviceID;
                    m_users.RemoveAt(i);

                    if (notifyListeners == true)
                    {
                        SystemNotifier notifier = Game.Acquire<SystemNotifier>();
                        if (notifier != null)
                            notifier.Notify(SystemConstants.UserRemoved, Convert.ToUInt32(i), new UserEventArgs(deviceID));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same as RemoveUserByID but matches on device ID; removing the master clears everyone.
    /// </summary>
    public void RemoveUserByDeviceID(int deviceId)
    {
        // remove the participant (user).
        for (int i = m_users.Count - 1; i >= 0; --i)
        {
            if (m_users[i].DeviceID == deviceId)
            {
                if (i == 0)
                {
                    RemoveAllUsers();
                }
                else
                {
                    int deviceID = m_users[i].DeviceID;
                    m_users.RemoveAt(i);
                    SystemNotifier notifier = Game.Acquire<SystemNotifier>();
                    if (notifier != null)
                    {
                        notifier.Notify(SystemConstants.UserRemoved, (uint)i, new UserEventArgs(deviceID));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Draws some debug controls on the gui.
    /// </summary>
    private void DrawDebugGUI()
    {
        if (m_debugSessionMgr.Integer > 0 || m_forceDebugGUI)
        {
            // The window takes the bottom-left fifth of the screen width and half its height, with
            // rows spaced 25 pixels apart.
            Rect window = new Rect(0, Screen.height * 0.5f, Screen.width * 0.2f, Screen.height * 0.5f);
            GUI.Box(window, "SessionMgr");

            float yPos = 25;

            // Output the number of users
            GUI.Label(new Rect(window.x + 2, window.y + yPos, Screen.width * 0.2f, Screen.height * 0.5f), "User count: " + m_users.Count);
            yPos += 25;

            for (int i = 0, j = 0; i < m_users.Count; ++i, ++j)
            {
                SessionUser user = m_users[j];
                string strLabel = "[" + i + "] - Device ID: " + user.DeviceID;

                Rect labelRect = new Rect(window.x + 2, window.y + yPos, Screen.width * 0.2f, Screen.height * 0.5f);
                GUI.Label(labelRect, strLabel);
                yPos += 25;


            }
        }
    }

    public void OnGUIProxy()
    {
        DrawDebugGUI();
    }
}
