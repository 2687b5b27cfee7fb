using System.Collections;
using UnityEngine;

/// <summary>
/// Scrolls the credits text upward once, then pops its menu.
/// </summary>
public class CreditsMenu : MonoBehaviour
{
	public TextAsset m_credits;

	public UILabel m_creditsLabel;
	public UIFont m_font;

	private UIWidget m_widget;

    [SerializeField]
    private TweenAnchoredPosition m_tween;
    public bool m_isMenu = true;
    public float m_duration = 60f;

    [SerializeField]
    private float m_maxHeight = 1080f;
    [SerializeField]
    private int m_minFontSize = -1;
    [SerializeField]
    private int m_maxFontSize = int.MaxValue;

	public void Start()
	{
		// set the additional widget fields that enable the tween to work properly
		m_widget = m_creditsLabel.GetComponent<UIWidget>();
		UIRoot root = NGUITools.FindInParents<UIRoot>(this.gameObject);
		// The top anchor tracks the UI root so the tween moves the label relative to the screen.
		m_widget.topAnchor.target = root.transform;

        m_isMenu = true; // no longer compatible with ingame credits

        // Font size is based on a height of 1080 to fit 22 lines of text (in the labels)
        // Using that font size when we shrink the window causes text to run beyond the viewable area
        // The original font size will exceed the pixel height of a shrunk screen by some ratio
        // Use that ratio to shrink the font to maintain parity
        // All numbers are pixel based, so dynamic resize will be a bit of work
        float shrinkFactor = Screen.height / m_maxHeight;
        // Scales the font to the screen height, for example 40 at 720 / 1080 gives 26, then clamps
        // to the configured range.
        m_creditsLabel.fontSize = Mathf.Clamp((int)(m_creditsLabel.fontSize * shrinkFactor), m_minFontSize, m_maxFontSize);

        // Text is set after the font size so layout uses the scaled size.
        m_creditsLabel.text = m_credits.text;
        m_creditsLabel.bitmapFont = m_font;

		// this is the fix for cut off characters!
        m_creditsLabel.leftAnchor.absolute = 0;
        m_creditsLabel.rightAnchor.absolute = 0;

        StartCoroutine(StartTween());

        UIManager uiManager = Game.AcquireComponent<UIManager>();
        uiManager.ToggleLoggedInPlayers(false);
	}

    public void CreditsEnded()
    {
        if (m_isMenu)
        {
            // Logged-in players are shown again only back in the default zone; elsewhere they stay
            // hidden.
            if(ZoneManager.Instance.InDefaultZone)
            {
                UIManager uiManager = Game.AcquireComponent<UIManager>();
                uiManager.ToggleLoggedInPlayers(true);
            }
            MenuPanel menu = GetComponent<MenuPanel>();
            menu.PopMenu(false);
        }
    }

	void OnDrawGizmos()
	{
		// where we want to get
		Gizmos.color = Color.green;
		Gizmos.DrawSphere(new Vector3(0.0f, -Screen.height / 2f), 5.0f);

		// where we are moving to
		Gizmos.color = Color.red;
		Gizmos.DrawSphere(new Vector3(0.0f, (Screen.height * 2f) + m_creditsLabel.GetComponent<UIWidget>().height), 5.0f);
	}

    IEnumerator StartTween()
    {
        // Waits a frame so the label height reflects the assigned text.
        yield return new WaitForEndOfFrame();

        float shrinkFactor = Screen.height / m_maxHeight;
        m_tween.from = 0;
        // The distance covers the label height plus one screen, so the last line scrolls fully off
        // the top.
        m_tween.to = m_creditsLabel.height + Screen.height;
        // Shorter screens scroll faster: 60 s at 720 pixels high becomes 40 s.
        m_tween.duration = m_duration * shrinkFactor;

        m_tween.PlayForward();
        m_tween.AddOnFinished(CreditsEnded);   
    }
}
