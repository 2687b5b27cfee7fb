namespace MIVIRO
{
    /// <summary>
    /// Sharing insights on the social networks and the player's sign-in to them.
    /// </summary>
    public interface ISocialService
    {
        void PostInsightTwitter( int id, string message );
        void PostInsightFacebook( int id );
        void Logout( SocialNetwork socialType );
        bool IsLoggedIn( SocialNetwork socialType );
        string GetLink( int insightID );
    }
}
