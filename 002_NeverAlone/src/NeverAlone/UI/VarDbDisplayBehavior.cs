using System;

using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
	public class VarDbDisplayBehavior : MonoBehaviour
	{
		[SerializeField]
		private VarDbEntryBehavior m_entryPrefab;

		[SerializeField]
		private LayoutGroup m_entryGroup;

		[SerializeField]
		private Button m_populateButton;

		/// <summary>
		/// Each call adds a full new set of entries; the populate button is hidden afterwards so it
		/// runs only once.
		/// </summary>
		public void Populate()
		{
			VariableDatabase db = Game.Acquire<VariableDatabase>();

			string[] keys;
			db.GetKeys(out keys);

			// Keys are sorted with the default string comparison so the list reads in order.
			Array.Sort(keys);

			for (int i = 0; i < keys.Length; ++i)
			{
				VarDbEntryBehavior entry = Instantiate(m_entryPrefab) as VarDbEntryBehavior;
				// SetParent is called with false, so the entry keeps its local scale and position
				// while the layout group arranges it.
				entry.transform.SetParent(m_entryGroup.transform, false);
				entry.Name = keys[i];
				entry.Value = db.GetStringValue(entry.Name);
				entry.Type = db.GetType(entry.Name).ToString();
			}

			Scrollbar scrollbar = GetComponentInChildren<Scrollbar>();
			if(scrollbar)
			{
				// A scrollbar value of 1 is the top end for a default vertical scrollbar, so the
				// list starts at its first entries.
				scrollbar.value = 1;
			}

			m_populateButton.gameObject.SetActive(false);
		}
	}
}
