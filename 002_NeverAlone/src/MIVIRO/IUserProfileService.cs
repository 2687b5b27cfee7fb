namespace MIVIRO
{
    /// <summary>
    /// Hands out the profile of the master user, which holds the save serializer.
    /// </summary>
    public interface IUserProfileService
    {
        UserProfile GetMasterProfile();
    }
}
