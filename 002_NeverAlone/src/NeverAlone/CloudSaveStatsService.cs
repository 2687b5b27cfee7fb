/*
 * Keeps an in-memory log of cloud save loads, saves and conflicts so they can be inspected later.
 * OnLateStart creates the lists and subscribes to the two cloud events. From then on, each
 * matching event appends one entry, and other code can append entries directly through
 * AddTransaction and AddConflict. Both handlers deserialize the event payload to read its
 * CLOUD_SAVE_ID, putting a fixed marker string in its place when that fails. OnShutdown removes
 * the subscriptions but keeps the recorded entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NeverAlone
{
    public class CloudSaveStatsService : GameSystem
    {
        /// <summary>
        /// These stay null until OnLateStart runs, so the Add methods and the handlers require it
        /// to have been called first.
        /// </summary>
        private List<LoadTransaction> m_loadTransactions;
        private List<SaveTransaction> m_saveTransactions;
        private List<Conflict> m_conflicts;

        /// <summary>
        /// Returns the live list rather than a copy, so changes callers make show up in the log.
        /// </summary>
        public List<LoadTransaction> LoadTransactions
        {
            get { return m_loadTransactions; }
        }
        public List<SaveTransaction> SaveTransactions
        {
            get { return m_saveTransactions; }
        }
        public  List<Conflict> Conflicts
        {
            get { return m_conflicts; }
        }

        /// <summary>
        /// Assigning new lists here drops any entries recorded before, if this is called again.
        /// </summary>
        public override void OnLateStart()
        {
            m_loadTransactions = new List<LoadTransaction>();
            m_saveTransactions = new List<SaveTransaction>();
            m_conflicts = new List<Conflict>();
            GameEventManager.Instance.Subscribe(OnCloudDataLoaded, GameEvent.CloudDataLoaded);
            GameEventManager.Instance.Subscribe(OnCloudDataSaved, GameEvent.CloudDataSaved);
        }

        public override void OnShutdown()
        {
            GameEventManager.Instance.Unsubscribe(OnCloudDataLoaded, GameEvent.CloudDataLoaded);
            GameEventManager.Instance.Unsubscribe(OnCloudDataSaved, GameEvent.CloudDataSaved);
        }

        public void AddTransaction(LoadTransaction load)
        {
            m_loadTransactions.Add(load);
        }

        public void AddTransaction(SaveTransaction save)
        {
            m_saveTransactions.Add(save);
        }

        public void AddConflict(Conflict conflict)
        {
            m_conflicts.Add(conflict);
        }

        /// <summary>
        /// Events whose args are not the load type are ignored without recording anything.
        /// </summary>
        private void OnCloudDataLoaded(GameEvent evt, GameObject instigator, GameEventArgs args)
        {
            OnlineService.CloudDataLoadedEventArgs cArgs = args as OnlineService.CloudDataLoadedEventArgs;
            if(cArgs != null)
            {
                string id;
                GamestateSerializer serializer = GamestateSerializerFactory.CreateGamestateSerializer();
                // Any exception from parsing the payload or reading the key is caught, so a
                // corrupt or unexpected payload is still logged, only with a placeholder id.
                try
                {
                    serializer.Load(cArgs.Data);
                    id = serializer.LoadString("CLOUD_SAVE_ID");
                }
                catch
                {
                    id = "invalid serializer data";
                }
                // A null payload is recorded as size 0. The timestamp is 12-hour clock time with
                // no date, for example 1:05:09 PM.
                m_loadTransactions.Add(new LoadTransaction() { m_success = cArgs.Success, 
                                                               m_dataSize = cArgs.Data != null ? cArgs.Data.Length : 0, 
                                                               m_timeStamp = System.DateTime.Now.ToString("h:mm:ss tt"), 
                                                               m_metadataId = cArgs.MetadataId, 
                                                               m_contentId = id
                });
            }
        }
        /// <summary>
        /// Mirrors the load handler, but records the error string instead of the payload size.
        /// </summary>
        private void OnCloudDataSaved(GameEvent evt, GameObject instigator, GameEventArgs args)
        {
            OnlineService.CloudDataSavedEventArgs cArgs = args as OnlineService.CloudDataSavedEventArgs;
            if (cArgs != null)
            {
                string id;
                GamestateSerializer serializer = GamestateSerializerFactory.CreateGamestateSerializer();
                try
                {
                    serializer.Load(cArgs.Data);
                    id = serializer.LoadString("CLOUD_SAVE_ID");
                }
                catch
                {
                    id = "invalid serializer data";
                }
                m_saveTransactions.Add(new SaveTransaction() { m_success = cArgs.Success, 
                                                               m_error = cArgs.Error, 
                                                               m_timeStamp = System.DateTime.Now.ToString("h:mm:ss tt"),
                                                               m_metadataId = cArgs.MetadataId, 
                                                               m_contentId = id
                });
            }
        }

        /// <summary>
        /// Only filled in by callers of AddConflict, since neither event handler creates conflicts.
        /// </summary>
        public struct Conflict
        {
            public string m_id;
            public string m_conflictingId;
            public string m_resolutionId;
        }

        public struct LoadTransaction
        {
            public bool m_success;
            public int m_dataSize;
            public string m_timeStamp;
            public string m_contentId;
            public string m_metadataId;
            /// <summary>
            /// Neither handler sets this, so entries logged from events keep the default false.
            /// </summary>
            public bool m_outgoing;
        }

        public struct SaveTransaction
        {
            public bool m_success;
            public string m_error;
            public string m_timeStamp;
            public string m_contentId;
            public string m_metadataId;
            public bool m_outgoing;
        }
    }
}
