/*
 * Panel for one scene change block. It subscribes to the block's Updated event and redraws its
 * name, completion state and button availability on each update. It also sends Do and Undo button
 * presses to the block.
 */
using NeverAlone.Mobile.DebugRendering;

using UnityEngine;
using UnityEngine.UI;

namespace NeverAlone.UI
{
	public class SceneChangesPanelBehavior : MonoBehaviour
	{
		[SerializeField]
		private Text m_displayName;

		[SerializeField]
		private Text m_info;

		[SerializeField]
		private Button m_doButton;

		[SerializeField]
		private Button m_undoButton;

		private SceneChangeBlock m_model;

		public void Init(SceneChangeBlock model)
		{
			m_model = model;
			m_model.Updated += UpdateDisplay;
			UpdateDisplay();
		}

		private void UpdateDisplay()
		{
			m_displayName.text = m_model.changeType.Name;
			int totalDone = m_model.totalDone;
			int totalInstances = m_model.totalInstances;
			// For example, 0 of 4 done shows "UNDONE (4)", 4 of 4 shows "DONE (4)" and 2 of 4
			// shows "PART DONE (2/4)". With 0 instances, the first branch shows "UNDONE (0)".
			if(totalDone == 0)
			{
				m_info.text = string.Format("UNDONE ({0})", totalInstances);
			}
			else if(totalDone == totalInstances)
			{
				m_info.text = string.Format("DONE ({0})", totalInstances);
			}
			else
			{
				m_info.text = string.Format("PART DONE ({0}/{1})", totalDone, totalInstances);
			}

			// Do stays available until every instance is done, and Undo while any instance is
			// done; with 0 instances both are disabled.
			m_doButton.interactable = totalDone < totalInstances;
			m_undoButton.interactable = totalDone > 0;
		}

		private void Start()
		{
			m_doButton.onClick.AddListener(OnDoPressed);
			m_undoButton.onClick.AddListener(OnUndoPressed);
		}

		private void OnDestroy()
		{
			m_doButton.onClick.RemoveListener(OnDoPressed);
			m_undoButton.onClick.RemoveListener(OnUndoPressed);
			// If Init never ran there is no model to unsubscribe from.
			if(m_model != null)
			{
				m_model.Updated -= UpdateDisplay;
			}
		}

		private void OnDoPressed()
		{
			m_model.DoChange();
		}

		private void OnUndoPressed()
		{
			m_model.UndoChange();
		}
	}
}
