/*
 * Base page for a horizontal picker. While the parent page is Active and the picker is Idle, a
 * positive snapped horizontal value steps focus forward each frame, and a negative one steps it
 * back. Awake rejects missing references so Update can use them without checks.
 */
using UnityEngine;

namespace NeverAlone.UI
{
	public class PickerUIPage : UIPageBehavior
	{
        [SerializeField]
        protected PickerScrollRect m_scrollRect;

        [SerializeField]
        protected UIPageBehavior m_parentPage;
		
        protected override void Awake()
        {
            base.Awake();

            // Properties
            if( m_scrollRect == null )
            {
                throw new System.MissingFieldException( "m_scrollRect" );
            }
            if( m_parentPage == null )
            {
                throw new System.MissingFieldException( "m_parentPage" );
            }
        }

        protected virtual void Update()
        {
            if( m_parentPage.Active )
            {
                InputDevice inputDevice = InputSystem.MasterInputDevice;
                if( inputDevice != null )
                {
                    if( m_scrollRect.CurrentState == PickerScrollRect.State.Idle )
                    {
                        // Reads the snapped value rather than an action-down edge, so holding the
                        // direction keeps stepping each time the picker returns to Idle.
                        float value = inputDevice.GetSnappedActionValue( InputAction.Action.Horizontal );
                        if( value > 0.0f )
                        {
                            m_scrollRect.IncrementFocus();
                        }
                        else if( value < 0.0f )
                        {
                            m_scrollRect.DecrementFocus();
                        }
                    }
                }
            }
        }
	}
}
