using System;
using UnityEngine;


/// <summary>
/// A SessionUser object is added to the list when a canonical controller object is added.
/// </summary>
public class SessionUser
{
    /// <summary>
    /// -1 marks an unset ID or device ID.
    /// </summary>
    public const int INVALID_USER_ID = -1;

    bool m_signingIn = false;

    // when you sign in to the game for use locally m_deviceid is set via a call to GetDeviceID.
    private int m_deviceId = SessionUser.INVALID_USER_ID;

    /// <summary>
    /// The user ID of the player that this user represents.  In a system where there are 4 controllers that could
    /// maintain this object, the ID should be repeated unless the second, third, and fourth players are local players
    /// to one console as per the Around the Table third party certification (TRC 24).
    /// NOTE: The idea here is that if player 1 (id 0) is signed in, everybody that that player shares the console
    /// with should get the id of player 1.  If player 2 (id 1) is signed in, everybody else that shares the console
    /// with that player should get that ID.
    /// </summary>
    private int m_id = SessionUser.INVALID_USER_ID;

    public SessionUser(int id, int deviceId)
    {
        // Initialize the device ID
        m_deviceId = deviceId;

        // Initialize the user id
        m_id = id;

        InitializeProfile();
    }

    /// <summary>
    /// Without an explicit user ID, the user ID equals the device ID.
    /// </summary>
    public SessionUser(int deviceId)
    {
        // Initialize the device ID
        m_deviceId = deviceId;

        // Initialize the user id
        m_id = deviceId;

        InitializeProfile();
    }

    public int DeviceID
    {
        get
        {
            return m_deviceId;
        }
    }

    public void SetDeviceId(int id)
    {
        m_deviceId = id;
    }

    public int ID
    {
        get
        {
            return m_id;
        }
        protected set
        {
            m_id = value;
        }
    }

    /// <summary>
    /// The base user has no texture or gamer tag, and always reports signed in and not a guest.
    /// Platform subclasses override these.
    /// </summary>
    public virtual Texture2D Texture
    {
        get
        {
            return null;
        }
    }

    public virtual bool IsTextureValid
    {
        get
        {
            return false;
        }
    }

    public virtual string GamerTag
    {
        get
        {
            return String.Empty;
        }
    }

    public virtual bool IsSignedIn
    {
        get
        {
            return true;
        }
    }

    public virtual bool IsGuest
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Only sets a flag; no sign-in happens here.
    /// </summary>
    public void StartSignIn()
    {
        m_signingIn = true;
    }

    public void FinishSignIn()
    {
        m_signingIn = false;
    }

    public bool IsSigningIn
    {
        get
        {
            return m_signingIn;
        }
    }

    public virtual void Refresh()
    {
    }

    public virtual void InitializeProfile()
    {
    }

    // Update is called once per frame
    public virtual void Update()
    {
    }
}
