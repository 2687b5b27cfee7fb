/*
 * Menu item that passes selection and deselection to the base behavior. On interact, it sends a
 * synthetic pointer click to the serialized Button, so that Button's click handlers run as if it
 * were clicked.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NeverAlone.UI
{
	/// <summary>
	/// A script used for menus with only Buttons.
	/// </summary>
	public class ButtonMenuItem : MenuItemBehavior
	{
		[SerializeField]
		private Button m_button;

		public override void OnSelect()
		{
			base.OnSelect();
		}

		public override void OnDeselect()
		{
			base.OnDeselect();
		}

		public override void OnInteract()
		{
			base.OnInteract();
			// With no current EventSystem, interact does only the base handling.
			if(EventSystem.current != null)
			{
				PointerEventData eventData = new PointerEventData(EventSystem.current);
				ExecuteEvents.Execute(m_button.gameObject, eventData, ExecuteEvents.pointerClickHandler);
			}
		}
	}
}
