/*
 * The social networks whose sign-in ISocialService checks with IsLoggedIn and ends with Logout.
 */
namespace MIVIRO
{
    public enum SocialNetwork
    {
        Twitter,
        Facebook,
    }
}
