/*
 * Shows and hides a group of virtual gamepad controls by playing its UITweener forward or in
 * reverse, with isShowing holding the target state. EnsureInit runs from both Awake and Show, so
 * Show works even before Awake. It fills in the tween and widget if they are unset and starts the
 * widget transparent. The panel also passes press highlights on to its child action buttons, and
 * exposes its relative left and bottom anchors as a position.
 */
using UnityEngine;
using System;

namespace NeverAlone.Mobile
{
	// concerns a collection of buttons


	public class VirtualGamepadPanel : MonoBehaviour
	{
		public UITweener			m_showTween;
		public UIWidget				m_widget;
		VirtualGamepadActionButton[] m_actionButtons;
		
		public bool					isShowing						{ get; private set; }
		bool						isInit							{ get; set; }

		VirtualGamepadActionButton[] actionButtons
		{
			get
			{
				if (m_actionButtons == null || m_actionButtons.Length == 0)
				{
					m_actionButtons = GetComponentsInChildren<VirtualGamepadActionButton>(true);
				}
				return m_actionButtons;
			}
		}

		void Awake()
		{
			EnsureInit();
		}

		void EnsureInit()
		{
			if(isInit)
			{
				return;
			}

			if (m_showTween == null)
			{
				m_showTween = GetComponent<UITweener>();
			}
			if (m_widget == null)
			{
				m_widget = GetComponent<UIWidget>();
			}

			// The panel starts hidden, so the first Show(true) really plays the tween.
			m_widget.alpha = 0;
			isShowing = false;
			isInit = true;
		}

		
		public void OnDisplayActionPressedExclusive(InputAction.Action a)
		{
			foreach(VirtualGamepadActionButton button in actionButtons)
			{
				button.OnDisplayActionPressedExclusive(a);
			}
		}

		public void Show(bool show, bool force=false)
		{

			EnsureInit();

			// With force set, the tween plays again even when the state already matches.
			if (show != isShowing || force)
			{
				isShowing = show;
				// The object is activated even when hiding, so the reverse tween can run.
				if (!gameObject.activeSelf)
				{
					gameObject.SetActive(true);
				}

				if (show)
				{
					m_showTween.PlayForward();
				}
				else
				{
					// Children are told before the reverse tween starts.
					BroadcastMessage("OnVirtualGamepadPanelWillHide", SendMessageOptions.DontRequireReceiver);
					m_showTween.PlayReverse();
				}
			}

		}

		public void SetAnchorPosition( float _x, float _y)
		{
			m_widget.leftAnchor.relative = _x;
			m_widget.bottomAnchor.relative = _y;
			// Anchors are applied immediately, so the new position shows in this frame.
			m_widget.UpdateAnchors();
		}

		public void GetAnchorPosition( ref float _x, ref float _y)
		{
			_x = m_widget.leftAnchor.relative;
			_y = m_widget.bottomAnchor.relative;
		}
	}
}
