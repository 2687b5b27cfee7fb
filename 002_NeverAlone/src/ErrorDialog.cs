/*
 * Holds the localized text slots and dialog definition for an error dialog. While the component is
 * active, a primary mouse button press anywhere asks ErrorHandler to pop the menu.
 */
using UnityEngine;

using MIVIRO;

public class ErrorDialog : MonoBehaviour {

	public LocalizeUpperCase m_title;
	public LocalizeUpperCase m_subtitle;
	public LocalizeUpperCase m_extraTitle;
	public LocalizeUpperCase m_extraSubtitle;
	public LocalizeUpperCase m_confirm;
	public LocalizeUpperCase m_cancel;

	public ErrorHandler.ErrorDialogDef m_dialogDef;

    private void Awake()
    {
        Debug.LogError("HACK FIX ERROR DIALOGUE SYSTEM FOR MOBILE");
    }

    private void Update()
    {
        // This is polled every frame and is not tied to any button, so any click dismisses the
        // dialog.
        if (Input.GetMouseButtonDown(0))
        {
            ErrorHandler.Instance.HackPopMenu();
        }
    }
}
