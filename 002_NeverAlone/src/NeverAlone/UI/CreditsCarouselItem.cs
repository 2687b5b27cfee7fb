/*
 * Carousel item that switches a credits page on or off. If credits are not showing, ShowCredits
 * creates the page from the prefab under the UI canvas root and pushes it onto the UI stack. If
 * they are showing, it unpauses and pops the stack instead. Update triggers it from a controller
 * button only while this item is focused and its page is active.
 */
using System;

using UnityEngine;

namespace NeverAlone.UI
{
	/// <summary>
	/// Adds showing credits viewer logic to base class.
	/// </summary>
	public class CreditsCarouselItem : CarouselPickerItemBehavior
	{
		[SerializeField]
		private CreditsUIPage m_creditsUIPagePrefab;

		[SerializeField]
		private InputAction.Action m_interactAction = InputAction.Action.Jump;

		public override void OnPointerUp()
		{
			base.OnPointerUp();
		}

		public void ShowCredits()
		{
			UIManager uiManager = Game.AcquireComponent<UIManager>();
			if(!uiManager.CreditsShowing)
			{
				CreditsUIPage credits = (CreditsUIPage)UnityEngine.Object.Instantiate(m_creditsUIPagePrefab);
				// Passing false keeps the prefab's local layout values instead of preserving its
				// world position under the new parent.
				credits.transform.SetParent(uiManager.m_canvasRoot, false);
				uiManager.m_uiStack.Push(credits);
			}
			else
			{
				uiManager.Unpause();
				uiManager.m_uiStack.Pop();
			}
		}

		private void Update()
		{
			if(!Focused || !ParentPageActive)
			{
				return;
			}

			InputDevice device = InputSystem.MasterInputDevice;
			// Virtual gamepad devices are ignored here, and a null device means there is no input
			// to read.
			if(device is Mobile.VirtualGamepadInputDevice || device == null)
			{
				return;
			}

			if(device.GetActionDown(m_interactAction))
			{
				ShowCredits();
			}
		}
	}
}
