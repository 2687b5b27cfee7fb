/*
 * Drives the NGUI widgets of one menu entry. On enable it applies the new flag, the thumbnail and
 * the fonts. OnHover plays glow and scale tweens, then either raises the child panel's depth or
 * restyles the labels. SetTexture loads a thumbnail from Resources and sizes its container, or
 * collapses the container when no name is given. SetNew and SetLocked switch the badge and icon
 * objects. SetLocked writes m_isUnlocked, which SetTexture and SetNew read, so it must run before
 * them to get the unlocked thumbnail path and icons. OnEnable does not call SetLocked.
 */
using UnityEngine;

////////////////////////////////////////////////////////
public class MenuButton : MenuPanelItem
{
	//NGUI components
	public UIButton m_button;
	public UILabel m_label;
	public UILabel m_date;
	public UITexture m_thumbnail;
	public UITexture m_newIcon;
	public UITexture m_thumbnailFrame;
	public UITexture m_newIconGlow;
	public UITexture m_thumbnailFrameGlow;
	public UITexture m_locked;
	public UITexture m_icon;
	public UIWidget m_thumbnailContainer;
	public UIWidget m_newIconContainer;

	public MenuPanel.MenuOptionAction m_menuAction;
	public MenuList.MenuListOption m_menuListOption;
	public int m_menuData;
	public MenuPanel m_menuObject;

	public Insight m_insight;
	public Insight.UnlockedInsight m_unlockedInsight;

	public string m_textureName;
	public bool m_isNew = false;
	public bool m_isUnlocked = false;
	public bool m_disabled = false;

	public bool m_disableSetFont = false;
	public bool m_disableOnHover = false;

	public bool m_adjustNewIcon = true;
	public bool m_adjustThumbnail = true;

	public bool isUnlocked { get { return m_isUnlocked; } }
	public bool isNew { get { return m_isNew; } }

	/// <summary>
	/// Shared by every MenuButton. Each hover takes the current value and increments it, so the
	/// button hovered most recently draws above the ones hovered before.
	/// </summary>
	static int m_panelDepth = 100;

	/////////////////////////////////////////////////
	void OnEnable()
	{
		// SetNew runs before SetTexture, so it tests the thumbnail container alpha left from the
		// previous state, not the one SetTexture is about to set.
		SetNew( m_isNew );
		SetTexture( m_textureName );

		if( !m_disableSetFont )
			UIManager.SetFont( m_label );

		// The date label gets the font even when m_disableSetFont is set.
		if( m_date != null )
			UIManager.SetFont( m_date );
	}

	/////////////////////////////////////////////////
	public void OnHover( bool hover )
	{
		TweenAlpha tweenAlpha;
		TweenScale tweenScale;
		UILabel[] labels;
		UIPanel panel;

		if( m_disableOnHover )
			return;

		//colored sprite
		var colorList = m_button.GetComponentsInChildren<TweenColor>();

		foreach( var color in colorList )
		{
			// Enabled buttons tween white to white, so no visible change. Disabled ones tween
			// between gray and a darker gray.
			if( !m_disabled )
			{
				color.to = Color.white;
				color.from = Color.white;
			}
			else
			{
				color.to = new Color( 0.3f, 0.3f, 0.3f, 1f );
				color.from = Color.gray;
			}
		}

		//tweenAlpha glow
		if( m_thumbnailFrameGlow != null )
		{
			tweenAlpha = m_thumbnailFrameGlow.GetComponent<TweenAlpha>();

			if( tweenAlpha != null )
			{
				if( hover )	tweenAlpha.PlayForward();
				else tweenAlpha.PlayReverse();
			}
		}

		if( m_newIconGlow != null )
		{
			tweenAlpha = m_newIconGlow.GetComponent<TweenAlpha>();

			// The new-icon glow animates only while the entry is flagged new.
			if( tweenAlpha != null && m_isNew )
			{
				if( hover ) tweenAlpha.PlayForward();
				else tweenAlpha.PlayReverse();
			}
		}

		//tweenScale
		tweenScale = GetComponent<TweenScale>();

		if( tweenScale != null )
		{
			if( hover ) tweenScale.PlayForward();
			else tweenScale.PlayReverse();
		}

		panel = GetComponentInChildren<UIPanel>();

		if( panel != null )
		{
			// Depth is only raised on hover and is not lowered when the hover ends.
			if( hover )
				panel.depth = m_panelDepth++;
		}
		else //fallback if the panel is not on selection
		{
			//copy label color
			labels = m_button.GetComponentsInChildren<UILabel>();

			// Labels get a white 1x1 shadow while hovered and enabled. Otherwise the effect is
			// removed.
			foreach( var label in labels )
			{
				if( hover && !m_disabled )
				{
					label.effectStyle = UILabel.Effect.Shadow;
					label.effectDistance = new Vector2( 1f, 1f );
					label.effectColor = Color.white;
				}
				else
				{
					label.effectStyle = UILabel.Effect.None;
				}
			}

			if( !m_disabled )
				m_button.hover = Color.cyan;
			else
			{
				// The gray default color stays on the button after the hover ends.
				m_button.defaultColor = Color.gray;
				m_button.hover = new Color( 0.3f, 0.3f, 0.3f, 1f );
			}
		}
	}

	/////////////////////////////////////////////////
	public void SetTexture( string t )
	{
		// With no texture name, the container is collapsed to zero width and anchors and made
		// invisible. With no thumbnail widget, nothing happens at all.
		if( string.IsNullOrEmpty( t ) && m_thumbnail != null )
		{
			if( m_adjustThumbnail )
			{
				//this is gross, getting the menu item to resize properly (can disable the thumbnail frame)
				m_thumbnailContainer.width = 0;
				m_thumbnailContainer.alpha = 0;
				m_thumbnailContainer.leftAnchor.relative = 0f;
				m_thumbnailContainer.rightAnchor.relative = 0f;
				m_thumbnailContainer.leftAnchor.absolute = 0;
				m_thumbnailContainer.rightAnchor.absolute = 0;
				m_thumbnailContainer.ResetAnchors();
				m_thumbnailContainer.UpdateAnchors();
			}
		}
		else if( m_thumbnail != null )
		{
			// Look up thumbnail texture
			string path = "Thumbnails/" + t + "_Thumbnail";

			if( m_isUnlocked )
			{
				path = "Thumbnails/" + t + "_Unlocked_Thumbnail";
			}

			Texture thumbnail = Resources.Load( path ) as Texture;

			m_thumbnail.mainTexture = thumbnail;

			if( m_adjustThumbnail )
			{
				// A fixed 120-unit-wide slot, inset 5 units at the top and bottom.
				m_thumbnailContainer.width = 120;
				m_thumbnailContainer.leftAnchor.relative = 0f;
				m_thumbnailContainer.rightAnchor.relative = 0f;
				m_thumbnailContainer.leftAnchor.absolute = 0;
				m_thumbnailContainer.rightAnchor.absolute = 120;
				m_thumbnailContainer.bottomAnchor.absolute = 5;
				m_thumbnailContainer.topAnchor.absolute = -5;
				m_thumbnailContainer.ResetAnchors();
				m_thumbnailContainer.UpdateAnchors();
			}

			// The container is shown even when m_adjustThumbnail leaves its layout untouched.
			m_thumbnailContainer.alpha = 1f;
		}
	}

	/////////////////////////////////////////////////
	public void SetNew( bool isNew )
	{
		m_isNew = isNew;
		if( m_newIconContainer != null )
		{
			m_newIconContainer.alpha = ( isNew == true ) ? ( 1f ) : ( 0f );

			// When the thumbnail is hidden, the new-icon container is widened to span -25..25.
			if( m_thumbnailContainer.alpha < 1 && m_adjustNewIcon )
			{
				m_newIconContainer.leftAnchor.absolute = -25;
				m_newIconContainer.rightAnchor.absolute = 25;
				m_thumbnailContainer.ResetAnchors();
				m_thumbnailContainer.UpdateAnchors();
			}
		}


		if( m_newIcon != null )
		{
			// The new badge shows only for entries that are both new and unlocked.
			m_newIcon.gameObject.SetActive( m_isNew && m_isUnlocked );
		}

		// While locked, the icon is not changed here. SetLocked hides it.
		if( m_icon != null && m_isUnlocked )
		{
			m_icon.gameObject.SetActive( m_isUnlocked && !m_isNew );
		}
	}

	/////////////////////////////////////////////////
	public void SetLocked( bool locked )
	{
		// Locking shows the lock, hides both icons and moves the label anchor to 4%. This requires
		// m_newIcon and m_label to be set. Unlocking only hides the lock and leaves the icons to
		// SetNew.
		m_isUnlocked = !locked;

		if( m_locked != null && m_icon != null )
		{
			if( locked == true )
			{
				m_locked.gameObject.SetActive( true );
				m_icon.gameObject.SetActive( false );
				m_newIcon.gameObject.SetActive( false );
				m_label.leftAnchor.relative = 0.04f;
			}
			else
			{
				m_locked.gameObject.SetActive( false );
			}
		}
	}
}
//////////////////////////////////////////////////////////
