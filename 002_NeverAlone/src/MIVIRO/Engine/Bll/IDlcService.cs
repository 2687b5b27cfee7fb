using UnityEngine;

namespace Miviro.Engine.Bll
{
    /// <summary>
    /// A delegate method that is called when use of a set DLC request is complete.
    /// </summary>
    public delegate void SetDlcOwnedCompletionHandler(bool result);

    /// <summary>
    /// A delegate method that is called when use of a set DLC request is complete.
    /// </summary>
    public delegate void SetDlcMountedCompletionHandler(bool result);

    /// <summary>
    /// A delegate method that is called when use of a set DLC request is complete.
    /// </summary>
    public delegate void SetDlcInstalledCompletionHandler(bool result);

    /// <summary>
    /// An interface to acquire DLC data.
    /// </summary>
    public interface IDlcService
    {
        /// <summary>
        /// Gets the count of DLC records.
        /// </summary>
        /// <value>The DLC record count.</value>
        int DlcRecordCount { get; }

        /// <summary>
        /// Returns the DLC record at a given index.
        /// </summary>
        /// <returns>The DLC record.</returns>
        /// <param name="index">the index</param>
        Miviro.Engine.Dal.DlcRecord GetDlcRecordByIndex(int index);

        /// <summary>
        /// Returns the DLC ownership state for a given DLC.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the DLC is owned, <c>false</c> otherwise.
        /// </returns>
        /// <param name="dlcId">
        /// the DLC id
        /// </param>
        bool GetDlcOwned(int dlcId);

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
        void SetDlcOwned(int dlcId, bool owned, SetDlcOwnedCompletionHandler handler);

        /// <summary>
        /// Returns the DLC mounted state for a given DLC.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the DLC is mounted, <c>false</c> otherwise.
        /// </returns>
        /// <param name="dlcId">
        /// the DLC id
        /// </param>
        bool GetDlcMounted(int dlcId);

        /// <summary>
        /// Sets the DLC mounted state for a given DLC.
        /// </summary>
        /// <param name="dlcId">
        /// the DLC id
        /// </param>
        /// <param name="mounted">
        /// the new state
        /// </param>
        /// <param name="handler">
        /// the completion handler
        /// </param>
        void SetDlcMounted(int dlcId, bool mounted, SetDlcMountedCompletionHandler handler);

        /// <summary>
        /// Returns the DLC installed state for a given DLC.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the DLC is installed, <c>false</c> otherwise.
        /// </returns>
        /// <param name="dlcId">
        /// the DLC id
        /// </param>
        bool GetDlcInstalled(int dlcId);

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
        void SetDlcInstalled(int dlcId, bool installed, SetDlcInstalledCompletionHandler handler);
    }
}
