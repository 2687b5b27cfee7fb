using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace NeverAlone.UI
{
	/// <summary>
	/// Debug warp button which displays a txt and fires off a teleport command
	/// </summary>
	public class DebugWarpButton : Button
	{
		private Text m_text;
		public Checkpoint Checkpoint
		{
			get { return m_checkpoint; }
			set
			{
				m_checkpoint = value;

				// m_text is filled in OnEnable, so the checkpoint must be assigned after the
				// button has been enabled.
				m_text.text = m_checkpoint.name;
			}
		}

		private Checkpoint m_checkpoint;

		protected override void OnEnable()
		{
			base.OnEnable();

			// The listener is added on every enable but removed only on destroy, so disabling and
			// enabling the button again adds another listener.
			onClick.AddListener(OnButtonClicked);

			m_text = GetComponentInChildren<Text>();
		}

		protected override void OnDestroy()
		{
			onClick.RemoveListener(OnButtonClicked);

			base.OnDestroy();
		}

		private void OnButtonClicked()
		{
			// Will have to close all UI as well
			TeleportPlayer.TeleportPlayersToMarker(Checkpoint.transform);
			// After the teleport, the game is unpaused and every UI page is popped so play resumes
			// at the checkpoint.
			UIManager uiManager = Game.AcquireComponent<UIManager>();
			uiManager.Unpause();
			uiManager.m_uiStack.PopAll();
		}
	}
}
