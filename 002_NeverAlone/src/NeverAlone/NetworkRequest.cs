namespace NeverAlone
{
    /// <summary>
    /// A tracked request. Its owner reports progress and the outcome; the service drops it once
    /// it has one.
    /// </summary>
    public interface NetworkRequest
    {
        string requestId { get; }
        NetworkRequestStatus status { get; }

        void UpdateProgress( float pct );
        void Succeeded();
        void Failed();
        void Cancelled();
    }
}
