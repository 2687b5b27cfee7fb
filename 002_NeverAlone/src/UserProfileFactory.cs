using UnityEngine;

/// <summary>
/// Provides a factory class for creating UserProfile objects depending on the current platform client's specifications.
/// </summary>
public class UserProfileFactory
{
    //
    // Constructors
    //
    public UserProfileFactory()
    {
    }

    //
    // Methods
    //

    public static UserProfile CreateSessionUser(int deviceId)
    {
        // Every platform gets the base UserProfile; the deviceId is unused.
        switch (Application.platform)
        {
            default:
                {
                    return new UserProfile();
                }
        }
    }
}
