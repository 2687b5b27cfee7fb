using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

namespace NeverAlone.UI
{
	/// <summary>
	/// Menu entry that recolours its graphics on selection and, while selected on an active page,
	/// maps controller actions to virtual handlers.
	/// </summary>
	public class MenuItemBehavior : MonoBehaviour
	{
		[SerializeField] private UIPageBehavior m_parentPage = null;

		[SerializeField] private InputAction.Action m_interactAction = InputAction.Action.Jump;
		[SerializeField] private InputAction.Action m_leftInteractAction = InputAction.Action.Interact;
		[SerializeField] private InputAction.Action m_rightInteractAction = InputAction.Action.Toggle;

		/// <summary>
		/// Same as RGB 43, 206, 195 out of 255.
		/// </summary>
		[SerializeField] private Color m_selectedColor = new Color(43.0f / 255.0f, 206.0f / 255.0f, 195.0f / 255.0f);
		[SerializeField] private Color m_unselectedColor = Color.white;

		[SerializeField] private List<Graphic> m_graphics = new List<Graphic>();

		public bool Selected { get; private set; }

		public virtual void OnSelect()
		{
			Selected = true;

			// Colours only change in play mode, so toggling selection in the editor leaves the
			// serialized colours untouched.
			if (Application.isPlaying)
			{
				for (int i = 0; i < m_graphics.Count; ++i)
				{
					m_graphics[i].color = m_selectedColor;
				}
			}
		}

		public virtual void OnDeselect()
		{
			Selected = false;

			if (Application.isPlaying)
			{
				for (int i = 0; i < m_graphics.Count; ++i)
				{
					m_graphics[i].color = m_unselectedColor;
				}
			}
		}

		public virtual void OnLeftInteract()
		{

		}

		public virtual void OnRightInteract()
		{

		}

		public virtual void OnInteract()
		{

		}

		/// <summary>
		/// Requires m_parentPage to be assigned; it is read every frame while selected.
		/// </summary>
		protected virtual void Update()
		{
			if (Selected && m_parentPage.Active)
            {
				InputDevice input = InputSystem.MasterInputDevice;

				if (input != null)
				{
					// Note: This is a bit of a hack as there is currently no
					// easy way to allow touch devices that use the virtual gamepad 
					// (e.g. the VirtualGamepadInputDevice) to still be able to flip the pages with "Jump" (i.e. 'A').
					// The solution for now is to ignore processing those actions that this message was responsible for.
					if (input is NeverAlone.Mobile.VirtualGamepadInputDevice)
					{
						return;
					}

					// Interact fires once per press, but the left and right handlers fire every
					// frame the action is held.
					if (input.GetActionDown(m_interactAction))
					{
						OnInteract();
					}
			
					if (input.GetActionHeld(m_leftInteractAction))
					{
						OnLeftInteract();
					}

					if (input.GetActionHeld(m_rightInteractAction))
					{
						OnRightInteract();
					}
				}
			}
		}
	}
}
