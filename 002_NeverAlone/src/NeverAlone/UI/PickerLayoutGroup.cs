/*
 * A layout group laid out along m_axis. After each layout pass it caches its PickerItemBehavior
 * children in order, together with their offsets along the axis, and raises OnSetLayout. Offsets
 * are the local x, or the negated local y for vertical so they grow downward.
 * GetClosestFocusedItemIndex binary-searches these offsets to find the item nearest a scroll
 * offset. MoveLastItemToFront and MoveFirstItemToBack reorder siblings for carousel wrapping and
 * re-cache immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;

namespace NeverAlone.UI
{
	public class PickerLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		[System.Serializable]
		public class SetLayoutEvent : UnityEvent {}

		public SetLayoutEvent OnSetLayout
		{
			get
			{
				return m_onSetLayoutEvent;
			}
		
			set
			{
				m_onSetLayoutEvent = value;
			}
		}

		public List<PickerItemBehavior> Items
		{
			get
			{
				return m_items;
			}
		}

		public List<float> ItemOffsets
		{
			get
			{
				return m_itemOffsets;
			}
		}

		public RectTransform.Axis Axis
		{
			get
			{
				return m_axis;
			}
		}
	
		[SerializeField] private RectTransform.Axis m_axis;
		[SerializeField] private SetLayoutEvent m_onSetLayoutEvent = new SetLayoutEvent();

		private List<PickerItemBehavior> m_items = new List<PickerItemBehavior>();
		private List<float> m_itemOffsets = new List<float>();
	
		public override void CalculateLayoutInputHorizontal()
		{
			base.CalculateLayoutInputHorizontal();
			// The second argument tells the base whether the group is vertical, which decides
			// whether x is the stacking axis or the cross axis.
			base.CalcAlongAxis(0, m_axis == RectTransform.Axis.Vertical);
		}
	
		public override void CalculateLayoutInputVertical()
		{
			base.CalcAlongAxis(1, m_axis == RectTransform.Axis.Vertical);
		}
	
		public override void SetLayoutHorizontal()
		{
			base.SetChildrenAlongAxis(0, m_axis == RectTransform.Axis.Vertical);

			CacheItems();

			m_onSetLayoutEvent.Invoke();
		}

		public override void SetLayoutVertical()
		{
			base.SetChildrenAlongAxis(1, m_axis == RectTransform.Axis.Vertical);

			CacheItems();

			m_onSetLayoutEvent.Invoke();
		}

		public int GetClosestFocusedItemIndex(float offset)
		{
			// BinarySearch assumes the offsets are ascending. On a miss it returns the bitwise
			// complement of the insertion point.
			int index = m_itemOffsets.BinarySearch(offset);

			if (index < 0)
			{
				// On a miss, ~index - 1 is the item just below the offset, and an offset below the
				// first item (-1) maps to 0. For example, with offsets 0, 100 and 200 and offset
				// 130, the search returns ~2, so index becomes 1.
				if (index != -1)
				{
					index = ~index - 1;
				}
				else
				{
					index = ~index;
				}
			}

			// Binary search may not account for carousel ends if offset exceeds index range
			if (index + 1 < m_itemOffsets.Count &&
				Mathf.Abs(m_itemOffsets[index] - offset) > Mathf.Abs(m_itemOffsets[index + 1] - offset))
			{
				index++;
			}

			// An empty list leaves index at 0 here and so returns -1. An offset past the last item
			// resolves to the last index.
			if (index < 0 || index >= m_itemOffsets.Count)
			{
				return -1;
			}

			return index;
		}

		public void MoveLastItemToFront()
		{
			if (m_items.Count > 0)
			{
				m_items[m_items.Count - 1].transform.SetAsFirstSibling();
				CacheItems();
			}
		}
		
		public void MoveFirstItemToBack()
		{
			if (m_items.Count > 0)
			{
				m_items[0].transform.SetAsLastSibling();
				CacheItems();
			}
		}

		/// <summary>
		/// Rebuilt from the base rectChildren list, so children that are inactive or set to ignore
		/// layout are not cached.
		/// </summary>
		private void CacheItems()
		{
			m_items.Clear();
			m_itemOffsets.Clear();

			for (int i = 0; i < rectChildren.Count; ++i)
			{
				RectTransform child = rectChildren[i];
				PickerItemBehavior item = child.GetComponent<PickerItemBehavior>();

				if (item)
				{
					m_items.Add(item);
					m_itemOffsets.Add(GetOffset(child));
				}
			}
		}

		private float GetOffset(RectTransform trans)
		{
			if (m_axis == RectTransform.Axis.Vertical)
			{
				return -trans.localPosition.y;
			}
		
			return trans.localPosition.x;
		}

		private int GetClosestFocusedItemIndex()
		{
			RectTransform p = transform as RectTransform;
			// Negates the anchored x, so content moved 100 units to the left gives offset 100.
			return GetClosestFocusedItemIndex(-p.anchoredPosition.x);
		}
	}
}
