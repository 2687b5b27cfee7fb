/*
 * Keeps a Slider and a PickerScrollRect in step. Clicking or dragging the slider scrolls the
 * picker to the rounded slider value, and movement of the picker writes its focused index back
 * into the slider. m_dragging and m_scrollToIndex decide which side is driving, so the two do not
 * overwrite each other. Listeners are added in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace NeverAlone.UI
{
	public class PageControlSlider : Slider,
		IBeginDragHandler, IEndDragHandler
	{
		[SerializeField] private PickerScrollRect m_scrollRect = null;

		private bool m_dragging = false;
		private int m_scrollToIndex = 0;

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			m_dragging = true;
		}
	
		public virtual void OnEndDrag(PointerEventData eventData)
		{
			m_dragging = false;
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			base.OnPointerDown (eventData);

			// Rounds to the nearest index, for example 2.4 to 2 and 2.6 to 3.
			m_scrollToIndex = Mathf.RoundToInt(base.value);
			m_scrollRect.ScrollTo(m_scrollToIndex);
		}
	
		protected override void Awake()
		{
			base.Awake();

			if (!m_scrollRect)
			{
				throw new System.MissingFieldException("m_scrollRect");
			}
		}

		protected override void Start()
		{
			base.Start ();
			onValueChanged.AddListener(OnSliderValueChanged);
			m_scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
		
			m_scrollRect.OnInterpolationFinished.AddListener(OnScrollRectInterpolationFinished);
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			m_scrollRect.OnInterpolationFinished.RemoveListener(OnScrollRectInterpolationFinished);
			m_scrollRect.onValueChanged.RemoveListener(OnScrollRectValueChanged);
			onValueChanged.RemoveListener(OnSliderValueChanged);
		}

		private void OnSliderValueChanged(float sliderPos)
		{
			if (m_dragging)
			{
				m_scrollToIndex = Mathf.RoundToInt(base.value);
				m_scrollRect.ScrollTo(m_scrollToIndex);
			}
		}
	
		private void OnScrollRectValueChanged(Vector2 rectPos)
		{
			// The slider follows the picker when the slider is not being dragged and the requested
			// index differs from the slider value, or at any time the picker itself is being
			// dragged.
			if ((!m_dragging && m_scrollToIndex != base.value) ||
				(m_scrollRect.CurrentState == PickerScrollRect.State.Dragging))
			{
				base.value = m_scrollRect.FocusedIndex;
			}
		}

		private void OnScrollRectInterpolationFinished(PickerItemBehavior focusedItem)
		{
			base.value = m_scrollRect.FocusedIndex;

			if (!m_dragging)
			{
				// Setting -1 marks that no slider-driven scroll is pending, so later picker
				// movement differs from the slider value and keeps updating the slider.
				m_scrollToIndex = -1;
			}
		}
	}
}
