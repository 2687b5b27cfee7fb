/*
 * One menu row bound to a SceneChangeBlock: its buttons call the block's DoChange or UndoChange,
 * the block raises Updated, and the row redraws its label and button states. InitWith must run
 * before the row is shown, and OnDestroy drops the subscription so a destroyed row is no longer
 * called.
 */
using System;
using UnityEngine;

namespace NeverAlone.Mobile.DebugRendering
{
	public class SceneChangeMenuItem : MonoBehaviour
	{
		public UILabel  m_displayName;
		public UILabel  m_info;
		public UIButton m_do;
		public UIButton m_undo;

		void Start()
		{
			EventDelegate.Add( m_do.onClick, OnDoClicked );
			EventDelegate.Add( m_undo.onClick, OnUndoClicked );
		}

		private SceneChangeBlock model	{ get; set; }

		public void InitWith( SceneChangeBlock model )
		{
			this.model = model;
			this.model.Updated += OnUpdated;

			UpdateDisplay();
		}

		void OnDestroy()
		{
			if( model != null )
			{
				model.Updated -= OnUpdated;
			}
		}

		private void UpdateDisplay()
		{
			m_displayName.text = model.changeType.Name;
			int total = model.totalDone;
			int inst = model.totalInstances;
			// With 2 of 5 done this shows "PART DONE (2/5)" and enables both buttons; a block with
			// 0 instances shows "UNDONE (0)" and disables both.
			if( total == 0 )
			{
				m_info.text = String.Format( "UNDONE ({0})", inst );
			}
			else if( total == inst )
			{
				m_info.text = String.Format( "DONE ({0})", inst );
			}
			else
			{
				m_info.text = String.Format( "PART DONE ({0}/{1})", total, inst );
			}

			m_do.isEnabled   = total < inst;
			m_undo.isEnabled = total > 0;
		}

		private void OnDoClicked()
		{
			model.DoChange();
		}

		private void OnUndoClicked()
		{
			model.UndoChange();
		}

		private void OnUpdated()
		{
			UpdateDisplay();
		}
	}
}
