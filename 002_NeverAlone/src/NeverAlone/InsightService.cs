/*
 * Keeps a snapshot of every entry in Insight.Insights, with whether it is unlocked and still
 * unviewed, rebuilt from SaveLoadManager data each time Load runs. GetInfoByThumbnailId and the
 * insights property read that snapshot, so Load must have run before them; the IAgent lifecycle
 * hooks here do nothing.
 */
using System.Collections.Generic;
using UnityEngine;

namespace NeverAlone
{
	public class InsightService : IAgent
	{
		private InsightService.InsightInfo[] m_insights;

		public InsightService.InsightInfo[] insights
		{
			get
			{
				return this.m_insights;
			}
		}

		public int insightsTotal { get; private set; }

		public int insightsUnlocked { get; private set; }

		public Insight.InsightEntry lastUnlocked { get; set; }

		public void OnStart()
		{
		}

		public void OnLateStart()
		{
		}

		public void OnShutdown()
		{
		}

		public void OnUpdate()
		{
		}

		public bool GetInfoByThumbnailId(string id, out InsightService.InsightInfo info)
		{
			// Relies on Load having filled m_insights and returns the first entry whose thumbnail
			// equals id; on no match, info is the default struct.
			for (int i = 0; i < this.m_insights.Length; i++)
			{
				if (id == this.m_insights[i].insight.m_thumbnail)
				{
					info = this.m_insights[i];
					return true;
				}
			}
			info = default(InsightService.InsightInfo);
			return false;
		}

		public void Load()
		{
			SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();
			List<Insight.InsightEntry> insights = Insight.Insights;
			InsightService.InsightInfo[] array = new InsightService.InsightInfo[insights.Count];
			List<Insight.UnlockedInsight> unlockedInsights = saveLoadManager.GetUnlockedInsights();
			// The index is only used when the list is non-empty, so an empty save leaves text null
			// and lastUnlocked unchanged.
			int latestInsightUnlockedIndex = saveLoadManager.GetLatestInsightUnlockedIndex(unlockedInsights);
			string text = null;
			if (unlockedInsights.Count > 0)
			{
				text = unlockedInsights[latestInsightUnlockedIndex].m_id;
			}
			for (int i = 0; i < insights.Count; i++)
			{
				array[i] = new InsightService.InsightInfo(insights[i]);
				foreach (Insight.UnlockedInsight current in unlockedInsights)
				{
					if (current.m_id == insights[i].m_id)
					{
						array[i].isUnlocked = true;
						// An unlocked insight counts as new while its viewed amount is at most
						// 0.0001: 0 gives new, 0.5 does not.
						array[i].isNew = (current.m_amountViewed <= 0.0001f);
						if (insights[i].m_id == text)
						{
							this.lastUnlocked = insights[i];
						}
						// Stops at the first saved record matching this entry, so a repeated id in
						// the save is matched once.
						break;
					}
				}
			}
			this.insightsTotal = array.Length;
			// Counts saved unlock records rather than entries marked unlocked above, so records
			// with ids not in Insight.Insights are counted too.
			this.insightsUnlocked = unlockedInsights.Count;
			this.m_insights = array;
		}

		public void OnDrawDebugGUI()
		{
		}

		public void OnSaveSettings(GamestateSerializer ser)
		{
		}

		public void OnLoadSettings(GamestateSerializer ser)
		{
		}

		/// <summary>
		/// Per-entry view built by Load; both flags start false and change only when a saved unlock
		/// record has the entry's id.
		/// </summary>
		public struct InsightInfo
		{
			public Insight.InsightEntry insight;

			public bool isUnlocked;

			public bool isNew;

			public InsightInfo(Insight.InsightEntry i)
			{
				this.insight = i;
				this.isUnlocked = false;
				this.isNew = false;
			}
		}
	}
}
