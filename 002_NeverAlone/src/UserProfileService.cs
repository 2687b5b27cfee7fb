/*
 * A service that owns the master UserProfile. The profile is created in OnStart and updated every
 * OnUpdate, so OnStart must run first. OnDrawDebugGUI shows the profile's status and serializer
 * type in a box.
 */
using System;
using UnityEngine;

public class UserProfileService : SystemService, MIVIRO.IUserProfileService
{
    UserProfile m_masterProfile = null;

    public UserProfileService()
    {
    }

    public UserProfile GetMasterProfile()
    {
        return m_masterProfile;
    }

    public override void OnStart()
    {
        m_masterProfile = new UserProfile();
    }

    public override void OnUpdate()
    {
        m_masterProfile.Update();
    }

    public override void OnDrawDebugGUI()
    {
        base.OnDrawDebugGUI();

        // The box covers the right 15% of the screen, starting at mid-height and taking a quarter
        // of the screen height.
        Rect rect = new Rect(Screen.width * 0.85f,
                             Screen.height * 0.5f,
                             Screen.width * 0.15f,
                             Screen.height * 0.25f);

        GUI.Box(rect, "UserProfileService");

        float labelOffset = 50f;

        Rect profileLabel = new Rect(rect.x + 2f,
                                         rect.y + labelOffset,
                                         rect.width - 4f,
                                         25f);

        GUI.Label(profileLabel, "Profile: " + (m_masterProfile != null ? "OK" : "INVALID"));

        // The serializer type line appears only when the profile and its serializer both exist, 25
        // px below the status line.
        if (m_masterProfile != null &&
            m_masterProfile.GamestateSerializer != null)
        {
            labelOffset += 25f;

            Rect typeLabel = new Rect(rect.x + 2f,
                                        rect.y + labelOffset,
                                        rect.width - 4f,
                                        25f);

            GUI.Label(typeLabel, "Type: " + m_masterProfile.GamestateSerializer.GetName());
        }
    }
};
