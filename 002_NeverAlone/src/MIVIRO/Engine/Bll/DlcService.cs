using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Miviro.Engine.Bll
{
    /// <summary>
    /// A base class for DLC services.
    /// </summary>
    public abstract class DlcService : SystemService, IDlcService
    {
        private Miviro.Engine.Dal.DlcRecord[] m_dlcRecords;
        private Dictionary<uint, AssetBundle> m_mountedAssetBundles;
        private IEnumerator m_currentRoutine;

        /// <summary>
        /// Returns the DLC ownership state for a given DLC.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the DLC is owned, <c>false</c> otherwise.
        /// </returns>
        /// <param name="dlcId">
        /// the DLC id
        /// </param>
        public abstract bool GetDlcOwned(int dlcId);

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
        public abstract void SetDlcOwned(int dlcId, bool owned, SetDlcOwnedCompletionHandler handler);

        /// <summary>
        /// Returns the DLC installed state for a given DLC.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the DLC is installed, <c>false</c> otherwise.
        /// </returns>
        /// <param name="dlcId">
        /// the DLC id
        /// </param>
        public abstract bool GetDlcInstalled(int dlcId);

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
        public abstract void SetDlcInstalled(int dlcId, bool installed, SetDlcInstalledCompletionHandler handler);

        /// <summary>
        /// Initializes a new instance of the <see cref="Miviro.Engine.Bll.DlcService"/> class from the DLC manifest file.
        /// </summary>
        public DlcService()
        {
            // The manifest is read synchronously while the service is constructed.
            ConstructRecords(FilePaths.DlcManifestPath);
            m_mountedAssetBundles = new Dictionary<uint, AssetBundle>();
        }

        /// <summary>
        /// Updates the DLC service.
        /// </summary>
        public override void OnUpdate()
        {
            base.OnUpdate();

            if (m_currentRoutine != null)
            {   
                // Advances the pending mount or dismount routine one step per update; starting a
                // new one drops the old routine without finishing it.
                bool hasMore = m_currentRoutine.MoveNext();
                
                if (!hasMore)
                {
                    m_currentRoutine = null;
                }
            }
        }

        /// <summary>
        /// Gets the count of DLC records.
        /// </summary>
        /// <value>The DLC record count.</value>
        public int DlcRecordCount
        {
            get { return m_dlcRecords.Length; }
        }

        /// <summary>
        /// Returns the DLC record at a given index.
        /// </summary>
        /// <returns>The DLC record.</returns>
        /// <param name="index">the index</param>
        public Miviro.Engine.Dal.DlcRecord GetDlcRecordByIndex(int index)
        {
            return m_dlcRecords[index];
        }

        /// <summary>
        /// Returns the DLC mounted state for a given DLC.
        /// </summary>
        /// <returns>
        /// <c>true</c>, if the DLC is mounted, <c>false</c> otherwise.
        /// </returns>
        /// <param name="dlcId">
        /// the DLC id
        /// </param>
        public bool GetDlcMounted(int dlcId)
        {
            return m_mountedAssetBundles.ContainsKey((uint)dlcId);
        }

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
        public void SetDlcMounted(int dlcId, bool mounted, SetDlcMountedCompletionHandler handler)
        {
            if (mounted)
            {
                Miviro.Engine.Dal.DlcRecord dlcRecord = GetDlcRecord(dlcId);
                // An ID not found in the manifest returns a default record, ID 0, and no routine
                // starts, so the handler is never called.
                if (dlcRecord.DlcId != Miviro.Engine.Dal.DlcRecord.s_invalidId)
                {
                    m_currentRoutine = MountDlcRoutine(dlcId, FilePaths.DlcAssetBundlePath + "/" + dlcRecord.AssetBundleFileName, handler);
                }
            }
            else
            {
                m_currentRoutine = DismountDlcRoutine(dlcId, handler);
            }
        }

        /// <summary>
        /// Constructs the DLC records from a DLC manifest file.
        /// </summary>
        /// <param name="manifestFilePath">the DLC manifest file path</param>
        protected virtual void ConstructRecords(string manifestFilePath)
        {
            string jsonData = string.Empty;

            try
            {
                using (StreamReader streamReader = new StreamReader(manifestFilePath))
                {
                    jsonData = streamReader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                // Ignore; DLC is optional
            }

            // An unreadable manifest leaves jsonData empty, and the resulting JSON is expected to
            // give an empty list and no records.
            JSONObject jsonObject = new JSONObject(jsonData);
            m_dlcRecords = new Miviro.Engine.Dal.DlcRecord[jsonObject.list.Count];
            for (int i = 0; i < m_dlcRecords.Length; i++)
            {
                m_dlcRecords[i] = new Miviro.Engine.Dal.DlcRecord(jsonObject.list[i]);
            }
        }

        /// <summary>
        /// Returns the DLC record for a given DLC from the DLC manifest.
        /// </summary>
        /// <returns>
        /// the DLC record
        /// </returns>
        /// <param name="dlcId">
        /// the DLC id
        /// </param>
        private Miviro.Engine.Dal.DlcRecord GetDlcRecord(int dlcId)
        {
            Miviro.Engine.Dal.DlcRecord result = new Miviro.Engine.Dal.DlcRecord();
            for (int i = 0; i < m_dlcRecords.Length; i++)
            {
                if (m_dlcRecords[i].DlcId == dlcId)
                {
                    result = m_dlcRecords[i];
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// The routine to mount all asset bundles for a given DLC, and marks the
        /// DLC as being mounted.
        /// </summary>
        /// <param name="dlcId">
        /// the DLC id
        /// </param>
        /// <param name="filePath">
        /// the asset bundle file path
        /// </param>
        /// <param name="handler">
        /// the completion handler
        /// </param>
        private IEnumerator MountDlcRoutine(int dlcId, string filePath, SetDlcMountedCompletionHandler handler)
        {
            WWW download = new WWW(filePath);
            // OnUpdate steps this routine by hand, so it waits for the download itself.
            while (!download.isDone)
            {
                yield return null;
            }

            if (string.IsNullOrEmpty(download.error))
            {
                // The indexer replaces any bundle already stored for this ID rather than throwing.
                m_mountedAssetBundles[(uint)dlcId] = download.assetBundle;
                handler.Invoke(true);
            }
            else
            {
                Debug.LogError(download.error);
                handler.Invoke(false);
            }
        }

        /// <summary>
        /// The routine to dismount all asset bundles for a given DLC, and marks the
        /// DLC as being no longer mounted.
        /// </summary>
        /// <param name="dlcId">
        /// the DLC id
        /// </param>
        /// <param name="handler">
        /// the completion handler
        /// </param>
        private IEnumerator DismountDlcRoutine(int dlcId, SetDlcMountedCompletionHandler handler)
        {
            // Waiting one update means the handler never runs inside the SetDlcMounted call.
            yield return null;
            // The indexer throws if the ID was never mounted.
            AssetBundle assetBundle = m_mountedAssetBundles[(uint)dlcId];
            m_mountedAssetBundles.Remove((uint)dlcId);
            // Passing true also unloads the assets already loaded from this bundle.
            assetBundle.Unload(true);
            handler.Invoke(true);
        }
    }
}
