/*
 * Fills a grid once with one panel per scene change block. On the first enable the model is
 * loaded, and each block gets a panel that is instantiated from a prefab, named after its change
 * type, initialised and parented to the grid.
 */
using NeverAlone.Mobile.DebugRendering;

using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
	/// <summary>
	/// Displays grid of scene changes
	/// </summary>
	public class SceneChangesBehavior : MonoBehaviour
	{
		[SerializeField]
		private SceneChangesPanelBehavior m_panelPrefab;

		[SerializeField]
		private Transform m_grid;

		/// <summary>
		/// Prevents later enables from loading the model again and adding a second set of panels.
		/// </summary>
		private bool m_populated;

		private SceneChangeModel m_model = new SceneChangeModel();

		private void OnEnable()
		{
			if(!m_populated)
			{
				PopulateGrid();
			}
		}

		private void PopulateGrid()
		{
			m_model.Load();

			for(int i = 0; i<m_model.sceneChanges.Length; i++)
			{
				AddItem(m_model.sceneChanges[i]);
			}

			m_populated = true;
		}

		private SceneChangesPanelBehavior AddItem(SceneChangeBlock sceneChange)
		{
			SceneChangesPanelBehavior newItem = Instantiate(m_panelPrefab) as SceneChangesPanelBehavior;
			newItem.name = sceneChange.changeType.ToString();
			newItem.Init(sceneChange);
			newItem.transform.SetParent(m_grid.transform, false);
			return newItem;
		}
	}
}
