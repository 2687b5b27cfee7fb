/*
 * Drives the per-item animation of a picker. On Start it collects each direct child of the
 * PickerScrollRect content that implements IAnimatedPickerItem. Each LateUpdate it gives every
 * item a value that falls as the item's x position moves away from the parent canvas's x position.
 */
using UnityEngine;
using System.Collections.Generic;

using MIVIRO.Unity.Utils;

namespace NeverAlone.UI
{
	[RequireComponent(typeof(PickerScrollRect))]
	public class AnimatedPickerBehavior : MonoBehaviour
	{
		private List<IAnimatedPickerItem> m_items;
		private PickerScrollRect m_scrollRect;
		private RectTransform m_canvasRect;

		private void Start()
		{
			m_scrollRect = GetComponent<PickerScrollRect>();

			Canvas canvas = GetComponentInParent<Canvas>();

			if (canvas)
			{
				m_canvasRect = canvas.transform as RectTransform;
			}
        
			m_items = new List<IAnimatedPickerItem>();

			RectTransform content = m_scrollRect.content;
			for (int i = 0; i < content.childCount; ++i)
			{
				Transform child = content.GetChild(i);
				IAnimatedPickerItem animationItem = child.GetComponent(typeof(IAnimatedPickerItem)) as IAnimatedPickerItem;

				if (animationItem != null)
				{
					m_items.Add(animationItem);
				}
			}
		}

		private void LateUpdate()
		{
			float maxDistance = m_canvasRect.rect.width / 2;

			for (int i = 0; i < m_items.Count; ++i)
			{
				IAnimatedPickerItem item = m_items[i];
			
				if (item != null)
				{
					// The value is 1 at the canvas x, 0 at half the canvas width away, and
					// negative beyond that. For example, with a canvas width of 1000, an item 250
					// units off gives 1 - 250/500 = 0.5.
					float distance = 1.0f - (Mathf.Abs(m_canvasRect.position.x - item.Position.x) / maxDistance);
					item.SetAnimationValue(distance);
				}
			}
		}
	}
}
