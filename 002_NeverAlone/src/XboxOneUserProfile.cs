/*
 * An Xbox One profile that advances its serializer from the profile state every Update and returns
 * to idle on two system notification codes.
 */
using System;

public class XboxOneUserProfile : UserProfile
{
    public XboxOneUserProfile()
    {
    }

    public void OnSystemNotification(uint notification, uint subnotification, EventArgs args)
    {
        switch (notification)
        {
            // Notifications 6 and 8 both send the profile to idle. Any other code is ignored.
            case 6:
                {
                    SetToIdle();
                    break;
                }
            case 8:
                {
                    SetToIdle();
                    break;
                }
        }
    }

    // Update is called once per frame
    public override void Update()
    {
        switch(m_state)
        {
            case UserProfile.ProfileState.SaveRequested:
                {
                    // A requested save commits immediately and returns to idle in the same frame.
                    m_serializer.Commit();
                    SetToIdle();
                    break;
                }
            case UserProfile.ProfileState.Saving:
                {
                    break;
                }
            case UserProfile.ProfileState.LoadRequested:
                {
                    // The state is not changed here, so Load runs again on every Update while the
                    // state remains LoadRequested.
                    m_serializer.Load(m_profilePath);
                    break;
                }
            case UserProfile.ProfileState.Loading:
                {
                    break;
                }
        }

        // The serializer is updated every frame, whatever the state.
        m_serializer.Update();
    }
};
