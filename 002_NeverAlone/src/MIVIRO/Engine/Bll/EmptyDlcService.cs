namespace Miviro.Engine.Bll
{
    /// <summary>
    /// A DLC service for configurations in which no DLC is being used.
    /// </summary>
    public class EmptyDlcService : DlcService
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Miviro.Engine.Bll.EmptyDlcService"/> class.
        /// </summary>
        public EmptyDlcService()
            : base()
        {
        }

        /// <summary>
        /// Returns the DLC ownership state for a given DLC.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the DLC is owned, <c>false</c> otherwise.
        /// </returns>
        /// <param name="dlcId">
        /// the DLC id
        /// </param>
        public override bool GetDlcOwned(int dlcId)
        {
            return false;
        }

        /// <summary>
        /// Sets the DLC ownership state for a given DLC.
        /// </summary>
        /// <param name="dlcId">
        /// the DLC id
        /// </param>
        /// <param name="owned">
        /// the new state
        /// </param>
        /// <param name="handler">
        /// the completion handler
        /// </param>
        public override void SetDlcOwned(int dlcId, bool owned, SetDlcOwnedCompletionHandler handler)
        {
            // The handler runs synchronously, inside this call.
            handler.Invoke(false);
        }

        /// <summary>
        /// Returns the DLC installed state for a given DLC.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the DLC is installed, <c>false</c> otherwise.
        /// </returns>
        /// <param name="dlcId">
        /// the DLC id
        /// </param>
        public override bool GetDlcInstalled(int dlcId)
        {
            return false;
        }

        /// <summary>
        /// Sets the DLC installed state for a given DLC.
        /// </summary>
        /// <param name="dlcId">
        /// the DLC id
        /// </param>
        /// <param name="installed">
        /// the new state
        /// </param>
        /// <param name="handler">
        /// the completion handler
        /// </param>
        public override void SetDlcInstalled(int dlcId, bool installed, SetDlcInstalledCompletionHandler handler)
        {
            handler.Invoke(false);
        }
    }
}
