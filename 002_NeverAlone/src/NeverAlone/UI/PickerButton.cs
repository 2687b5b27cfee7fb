/*
 * A Button that moves the linked PickerScrollRect focus one step forward or back, as set by
 * m_action, on each click made while it is interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace NeverAlone.UI
{
	public class PickerButton : Button
	{
		public enum Action
		{
			Increment,
			Decrement,
		}

		[SerializeField] private PickerScrollRect m_scrollRect;
		[SerializeField] private Action m_action;

		private float m_holdDelayTimer;
		private bool m_pointerDown;

		public override void OnPointerClick(PointerEventData eventData)
		{
			base.OnPointerClick(eventData);

			if (IsInteractable())
			{
				this.Execute();
			}
		}
	
		protected override void Awake()
		{
			base.Awake();

			// The missing-reference check is skipped in the editor, so a scroll rect can be left
			// unassigned while editing.
			if (m_scrollRect == null && !Application.isEditor)
			{
				throw new System.MissingFieldException("m_scrollRect");
			}
		}

		private void Execute()
		{
			switch (m_action)
			{
				case Action.Increment:
					m_scrollRect.IncrementFocus();
					break;
				case Action.Decrement:
					m_scrollRect.DecrementFocus();
					break;
				// Reached only for an enum value other than the two defined actions, such as an
				// out-of-range serialized integer.
				default:
					throw new System.NotImplementedException(m_action.ToString());
			}
		}
	}
}
