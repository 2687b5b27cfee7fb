using System.Collections.Generic;
using UnityEngine;

namespace NeverAlone.UI
{
	/// <summary>
	/// The debug warp menu
	/// </summary>
	public class DebugWarpBehavior : MonoBehaviour
	{
		[SerializeField]
		private DebugWarpButton m_buttonPrefab;

		[SerializeField]
		private Transform m_buttonGrid;

		/// <summary>
		/// Set once the buttons exist, so later enables do not add a second set of buttons.
		/// </summary>
		private bool m_populated = false;

		private void OnEnable()
		{
			// Get the list of checkpoints sort them and make warp
			// buttons for each
			if (!m_populated)
			{
				PopulateButtonList();
			}
		}

		private void PopulateButtonList()
		{
			// Get ordered checkpoints and populate grid with buttons that
			// will warp the player to those checkpoints
			SaveLoadManager saveLoadManager = Game.AcquireComponent<SaveLoadManager>();
			// Button order and the index in each name follow the order returned by the save
			// manager.
			List<Checkpoint> sortedCheckpoints = saveLoadManager.GetOrderedCheckpoints();
			for (int i = 0; i < sortedCheckpoints.Count; i++)
			{
				DebugWarpButton newButton = Instantiate(m_buttonPrefab) as DebugWarpButton;
				// The index is padded to two digits, so 3 gives CHECKPOINT_03 and names sort in
				// order up to 99.
				newButton.name = "CHECKPOINT_" + i.ToString("D2");
				newButton.Checkpoint = sortedCheckpoints[i];
				// Passing false keeps the prefab's local layout values instead of keeping its
				// world position under the grid.
				newButton.transform.SetParent(m_buttonGrid, false);
			}

			m_populated = true;
		}
	}
}
