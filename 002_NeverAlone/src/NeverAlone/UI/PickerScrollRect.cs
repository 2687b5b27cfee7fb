/*
 * Extends ScrollRect so the content settles on items of a PickerLayoutGroup. Every LateUpdate
 * recomputes the focused index from the content offset and then runs the state machine. While
 * waiting for init, it jumps to m_waitIndex. While dragging, it records the position. While
 * flicking, it waits for the inertia to slow, then picks a target item. While interpolating, it
 * eases the content to the target with unscaled time and then goes Idle. A change of focus calls
 * OnFocused and OnUnfocused and raises the focus event. Wrapping rotates the layout's items and
 * shifts the content so the view does not jump.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace NeverAlone.UI {
	public class PickerScrollRect : ScrollRect {

		[System.Serializable]
		public class FocusedItemChangedEvent : UnityEngine.Events.UnityEvent<int> {}

		[System.Serializable]
		public class InterpolationFinishedEvent : UnityEngine.Events.UnityEvent<PickerItemBehavior> {}

		[System.Serializable]
		public class InterpolationStartedEvent : UnityEngine.Events.UnityEvent {}

		public enum State {
			WaitingForInit,
			Idle,
			Dragging,
			Flicking,
			Interpolating
		}

		#region Member Variables
		/// <summary>
		/// Multiplied by the viewport size along the scroll axis; for example 4 × 300 px gives a
		/// SnapVelocity of 1200 units per second.
		/// </summary>
		[SerializeField] private float m_snapVelocityRate = 4.0f;
		[SerializeField] private float m_defaultLerpTime = 0.2f;

		[SerializeField] private PickerLayoutGroup m_layoutGroup = null;
		[SerializeField] private bool m_wrapOnIncrement = false;

		[SerializeField]
		private FocusedItemChangedEvent m_onFocusedItemChanged = new FocusedItemChangedEvent();

		[SerializeField]
		private InterpolationFinishedEvent m_onInterpolationFinished = new InterpolationFinishedEvent();

		[SerializeField]
		private InterpolationStartedEvent m_onInterpolationStarted = new InterpolationStartedEvent();

		private RectTransform m_rectTrans = null;
		private Vector2 m_startPos;
		private Vector2	m_deltaPos;
		private Vector2	m_prevPos;

		private float m_lerpTimer;

		private State m_state = State.WaitingForInit;

		/// <summary>
		/// -1 means nothing has been focused yet, so the first focus sets a baseline without
		/// raising OnFocusedItemChanged.
		/// </summary>
		private int m_prevIndex = -1;
		private int m_index = 0;

		/// <summary>
		/// Item to jump to while in WaitingForInit, which is also the starting state.
		/// </summary>
		private int m_waitIndex = 0;

		private float m_curLerpTime = 0.0f;

		private Vector2 m_dragStartPos;
		#endregion

		#region Member Properties
		public FocusedItemChangedEvent OnFocusedItemChanged {
			get { return m_onFocusedItemChanged; }
			set { m_onFocusedItemChanged = value; }
		}
		
		public InterpolationFinishedEvent OnInterpolationFinished {
			get { return m_onInterpolationFinished; }
			set { m_onInterpolationFinished = value; }
		}
		
		public InterpolationStartedEvent OnInterpolationStarted {
			get { return m_onInterpolationStarted; }
			set { m_onInterpolationStarted = value; }
		}

		public PickerItemBehavior FocusedItem {
			get {
				if (m_index >= 0 && m_index < m_layoutGroup.Items.Count) {
					return m_layoutGroup.Items[m_index];
				}
				return null;
			}
		}

		public PickerItemBehavior PreviousItem {
			get {
				if (m_prevIndex >= 0 && m_prevIndex < m_layoutGroup.Items.Count) {
					return m_layoutGroup.Items[m_prevIndex];	
				}
				return null;
			}
		}

		public int FocusedIndex {
			get { return m_index; }
		}

		public int ItemCount {
			get { return m_layoutGroup.Items.Count; }
		}

		/// <summary>
		/// The speed below which a flick starts snapping, and the speed used to time the snap.
		/// </summary>
		private float SnapVelocity {
			get { return m_snapVelocityRate * m_rectTrans.rect.size[AxisIndex]; }
		}

		/// <summary>
		/// 0 selects x and 1 selects y when indexing a Vector2.
		/// </summary>
		private int AxisIndex {
			get { return m_layoutGroup.Axis == RectTransform.Axis.Horizontal ? 0 : 1; }
		}

		public State CurrentState {
			get { return m_state; }
		}
		#endregion

		#region Member Functions
		public override void OnBeginDrag(PointerEventData eventData) {
			base.OnBeginDrag(eventData);
			m_state = State.Dragging;
			m_dragStartPos = eventData.position;
		}

		public override void OnEndDrag(PointerEventData eventData) {
			base.OnEndDrag(eventData);
			
			// A release with almost no inertia (under 0.1 units per second) gets SnapVelocity in
			// the drag direction, so the flick still commits to a side.
			if (velocity.sqrMagnitude <= 0.01f) {
				velocity = (eventData.position - m_dragStartPos).normalized * SnapVelocity;
			}
			
			m_state = State.Flicking;
		}

		public void ScrollTo(int index) {
			ScrollTo(index, m_defaultLerpTime);
		}

		/// <summary>
		/// The jump happens in the next LateUpdate through UpdateWait.
		/// </summary>
		public void ScrollToOnInit(int index) {
			m_waitIndex = index;
			m_state = State.WaitingForInit;
		}

		public void IncrementFocus() {
			int nextIndex = m_index + 1;

			// At the end, the first item moves to the back, so every index drops by one. m_index
			// and the content position shift to the same item's new slot, and m_prevIndex is
			// matched so the renumbering raises no focus change. Example: with 5 items and focus
			// on 4, the item moves to slot 3 and the scroll then goes to slot 4, the former first
			// item.
			if (m_wrapOnIncrement && nextIndex == m_layoutGroup.Items.Count) {
				m_layoutGroup.MoveFirstItemToBack();
				
				if (m_index - 1 >= 0) {
					--m_index;
					m_prevIndex = m_index;
					
					Vector2 anchoredPos = content.anchoredPosition;
					if (m_layoutGroup.Axis == RectTransform.Axis.Horizontal) {
						// Horizontal content sits at the negative of an item's offset, and
						// vertical content at the positive offset, matching the scrollOffset read
						// in LateUpdate.
						anchoredPos[AxisIndex] = -m_layoutGroup.ItemOffsets[m_index];
					}
					else {
						anchoredPos[AxisIndex] = m_layoutGroup.ItemOffsets[m_index];
					}
					
					content.anchoredPosition = anchoredPos;
				}
				--nextIndex;
			}

			ScrollTo(nextIndex);
		}
		
		public void DecrementFocus() {
			int nextIndex = m_index - 1;

			if (m_wrapOnIncrement && nextIndex < 0) {
				m_layoutGroup.MoveLastItemToFront();
				
				// Mirror of the increment wrap: the last item moves to the front, so every index
				// rises by one.
				if (m_index + 1 < m_layoutGroup.ItemOffsets.Count) {
					++m_index;
					m_prevIndex = m_index;
					
					Vector2 anchoredPos = content.anchoredPosition;
					if (m_layoutGroup.Axis == RectTransform.Axis.Horizontal) {
						anchoredPos[AxisIndex] = -m_layoutGroup.ItemOffsets[m_index];
					}
					else {
						anchoredPos[AxisIndex] = m_layoutGroup.ItemOffsets[m_index];
					}
					
					content.anchoredPosition = anchoredPos;
				}
				
				++nextIndex;
			}

			ScrollTo(nextIndex);
		}

		protected override void Awake() {
			base.Awake ();
			
			m_rectTrans = transform as RectTransform;
		}

		protected override void LateUpdate() {
			base.LateUpdate();
			
			float scrollOffset;
			// Turns the content position into a layout offset: y as is for vertical, negated x for
			// horizontal.
			if (m_layoutGroup.Axis == RectTransform.Axis.Vertical) {
				scrollOffset = content.anchoredPosition.y;
			}
			else {
				scrollOffset = -content.anchoredPosition.x;
			}
			
			// Overwrites m_index every frame from the content position, so an index set elsewhere
			// lasts only until the next frame.
			m_index = m_layoutGroup.GetClosestFocusedItemIndex(scrollOffset);
			
			switch (m_state) {
				case State.WaitingForInit:
					UpdateWait();
					break;
				
				case State.Dragging:
					UpdateDragging();
					break;
				
				case State.Flicking:
					UpdateFlicking();
					break;
				
				case State.Interpolating:
					UpdateInterpolating();
					break;
			}
			
			// The new item is told first and the old one second. Both are skipped when their index
			// is out of range.
			if (m_prevIndex != m_index) {
				PickerItemBehavior focusedItem = FocusedItem;
				if (focusedItem != null) {
					focusedItem.OnFocused();
				}

				PickerItemBehavior prevItem = PreviousItem;
				if (prevItem) {
					prevItem.OnUnfocused();
				}

				// Invoke event.
				if (m_prevIndex != -1) {
					m_prevIndex = m_index;
					m_onFocusedItemChanged.Invoke(m_index);
				}
				else {
					m_prevIndex = m_index;
				}
			}
		}
		
		/// <summary>
		/// ScrollTo switches the state to Interpolating, so this runs once per ScrollToOnInit. If
		/// the index is out of range, for example before the layout has any offsets, the state
		/// stays and the jump is retried every frame.
		/// </summary>
		private void UpdateWait() {
			// Scroll immediately to require index.
			ScrollTo(m_waitIndex, 0.0f);
		}

		private void UpdateDragging() {
			m_prevPos = content.anchoredPosition;
		}

		private void UpdateFlicking() {
			int axisIndex = AxisIndex;
			
			// When flicking, scroll to closest item.
			if (Mathf.Abs(velocity[axisIndex]) <= SnapVelocity) {
				// Until the axis speed falls to SnapVelocity, ScrollRect's own inertia moves the
				// content.
				List<float> itemOffsets = m_layoutGroup.ItemOffsets;

				if (itemOffsets != null && itemOffsets.Count > 0) {
					Vector2 anchoPos = content.anchoredPosition;

					// Only get axis we want
					anchoPos[1 - axisIndex] = 0.0f;

					// Negative for vertical.
					float prevOffset = m_prevPos[axisIndex];
					float offset = anchoPos[axisIndex];

					if (m_layoutGroup.Axis == RectTransform.Axis.Vertical) {
						prevOffset *= -1.0f;
						offset *= -1.0f;
					}

					// On both axes -offset equals the scrollOffset used in LateUpdate.
					m_index = m_layoutGroup.GetClosestFocusedItemIndex(-offset);
					
					if (m_index >= 0) {
						// The target and offset are in negated space: horizontal x, or minus y for
						// vertical.
						float destOffset = -itemOffsets[m_index];
						float deltaOffset = destOffset - offset;

						// Negative for vertical too, as the offsets.
						float velocitySign = m_layoutGroup.Axis == RectTransform.Axis.Vertical ? -Mathf.Sign(velocity[axisIndex]) : Mathf.Sign(velocity[axisIndex]);

						// In case velocity sign is contrast with delta offset.
						if (Mathf.Sign(deltaOffset) != velocitySign) {
							int nextIndex = m_index + ((int)-velocitySign);

							// If next index is invalid, use current index instead.
							if (nextIndex < 0 || nextIndex >= itemOffsets.Count) {
								nextIndex = m_index;
							}

							destOffset = -itemOffsets[nextIndex];
							deltaOffset = destOffset - offset;
						}

						// Duration = distance / (SnapVelocity × sign); for example 120 / 1200
						// gives 0.1 s. When the sign still disagrees, such as at an end, the
						// duration is negative or zero and ScrollTo jumps at once. The goal is
						// negated back for vertical.
						ScrollTo(m_layoutGroup.Axis == RectTransform.Axis.Vertical ? -destOffset : destOffset, deltaOffset / (SnapVelocity * velocitySign));
					}
				}
			}

			m_prevPos = content.anchoredPosition;
		}

		private void UpdateInterpolating() {
			// Unscaled time keeps the animation running while the time scale is zero.
			m_lerpTimer += Time.unscaledDeltaTime;
			if (m_lerpTimer < m_curLerpTime) {
				content.anchoredPosition = m_startPos + MIVIRO.Unity.Utils.Easing.QuadInOut(m_lerpTimer, m_curLerpTime) * m_deltaPos;
			}
			else {
				// Ends exactly on the target and clears inertia, so ScrollRect does not keep
				// moving the content.
				content.anchoredPosition = m_startPos + m_deltaPos;
				velocity = Vector2.zero;
				m_state = State.Idle;

				m_onInterpolationFinished.Invoke(FocusedItem);
			}
		}

		private void ScrollTo(int index, float lerpTime) {
			// An out-of-range index does nothing and leaves the state unchanged.
			if (index >= 0 && index < m_layoutGroup.ItemOffsets.Count) {
				if (m_layoutGroup.Axis == RectTransform.Axis.Horizontal) {
					ScrollTo(-m_layoutGroup.ItemOffsets[index], lerpTime);
				}
				else {
					ScrollTo(m_layoutGroup.ItemOffsets[index], lerpTime);
				}
			}
		}

		private void ScrollTo(float goalOffset, float lerpTime) {
			// Clearing velocity stops ScrollRect's inertia from working against the interpolation.
			velocity = Vector2.zero;
			m_state = State.Interpolating;
			
			m_lerpTimer = 0.0f;
			
			m_curLerpTime = lerpTime;
			
			Vector2 anchoPos = content.anchoredPosition;
			
			anchoPos[AxisIndex] = goalOffset;
			
			// A zero or negative time places the content at once. The next UpdateInterpolating
			// then finishes right away and raises the finished event, but no started event is
			// raised.
			if (lerpTime <= 0.0f) {
				content.anchoredPosition = anchoPos;
				m_startPos = anchoPos;
				m_deltaPos = Vector2.zero;
			}
			else {
				m_startPos = content.anchoredPosition;
				m_deltaPos = anchoPos - m_startPos;

				m_onInterpolationStarted.Invoke();
			}
		}
		#endregion
	}
}
