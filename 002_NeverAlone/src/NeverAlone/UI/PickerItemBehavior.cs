/*
 * Base class for picker entries. It tracks a focused flag set through OnFocused and OnUnfocused,
 * and finds its PickerScrollRect in a parent during Start. On pointer release it scrolls that
 * picker to this item's sibling index, unless the item is already focused or the picker is in the
 * middle of a drag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace NeverAlone.UI
{
	public class PickerItemBehavior : MonoBehaviour,
		IPointerClickHandler, IPointerUpHandler
	{
		protected PickerScrollRect m_scrollRect;

		public bool Focused { get; private set; }

		public virtual void OnFocused()
		{
			Focused = true;
		}

		public virtual void OnUnfocused()
		{
			Focused = false;
		}

		public virtual void OnPointerClick()
		{
		
		}

		public virtual void OnPointerUp()
		{
			// Do not force interpolate while focused
			if (!Focused)
			{
				m_scrollRect.ScrollTo(transform.GetSiblingIndex());
			}
		}
	
		public void OnPointerClick(PointerEventData eventData)
		{
			OnPointerClick();
		}
	
		public void OnPointerUp(PointerEventData eventData)
		{
			// Ignoring releases during a drag stops the end of a drag from jumping to whichever
			// item was under the pointer.
			if (m_scrollRect.CurrentState != PickerScrollRect.State.Dragging)
			{
				OnPointerUp();
			}
		}

		protected virtual void Start()
		{
			m_scrollRect = GetComponentInParent<PickerScrollRect>();

			if (m_scrollRect == null)
			{
				throw new System.InvalidOperationException("Missing PickerScrollRect");
			}                                                     
		}
	}
}
