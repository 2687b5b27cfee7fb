/*
 * Menu entry that pairs an NGUI slider with a title label and a value label. Start subscribes
 * OnSliderChanged to the slider's onChange list and OnDestroy removes it; each change shows the
 * value as a whole percentage and plays a menu sound. UpdateSlider and MenuReady start a short
 * frame countdown that LateUpdate runs down to make one ForceUpdate call on the slider. Disable
 * sets m_active, which blocks left/right stepping and makes hovering fade to gray instead of
 * m_activeColor.
 */
using UnityEngine;

public class MenuSlider : MenuPanelItem 
{
    public UILabel      m_title;
    public UILabel      m_value;
    public UISlider     m_slider;
    
    public Color        m_activeColor = new Color (1.0f, 1.0f, 1.0f, 1.0f);
    
    private bool        m_active = true;

    /// <summary>
    /// Frames left before LateUpdate forces a slider refresh; zero means no refresh is pending.
    /// </summary>
    private int         m_forceUpdateFrameTimer = 0;

    public void Start ()
    {
        EventDelegate.Add ( m_slider.onChange, OnSliderChanged );
        
        // Until the first change event, this label holds the raw 0–1 value as text, not the
        // percentage format.
        m_value.text = m_slider.value.ToString();
        
        UIManager uiManager = Game.AcquireComponent<UIManager>();
        m_title.bitmapFont = uiManager.m_fontUISmall;
        m_value.bitmapFont = uiManager.m_fontUISmall;
        UpdateSlider();
    }
    
    // fix for sliders not rendering with NGUI 3.0.8f and Unity versions after 4.2
    //   basically the TweenPosition sets the x value but doesn't alter the UILabel position 
    //   var. so we need to do a full update call on the slider
    private void MenuReady(MenuPanel p)
    {
        m_slider.enabled = true;
        UpdateSlider();
    }
    
    private void UpdateSlider()
    {
        // Starting at 3, LateUpdate counts 2, 1, 0 and calls ForceUpdate on the third call after
        // this one; calling again before then restarts the count, so ForceUpdate still runs only
        // once.
        m_forceUpdateFrameTimer = 3;
    }
    
    private void LateUpdate()
    {
        if ( m_forceUpdateFrameTimer>0 )
        {
            m_forceUpdateFrameTimer--;
            if ( m_forceUpdateFrameTimer==0 )
            {
                m_slider.ForceUpdate();
            }
        }
    }

    public void Disable ( bool d )
    {
        // Inverted flag: Disable(true) makes the slider inactive.
        m_active = !d;
    }

    public void OnDestroy ()
    {
        EventDelegate.Remove(m_slider.onChange, OnSliderChanged);
    }
    
    public void OnHover ( bool on )
    {
        TweenColor titleColor = m_title.GetComponent<TweenColor>();
        TweenColor valueColor = m_value.GetComponent<TweenColor>();
        TweenColor sliderBackColor = m_slider.backgroundWidget.GetComponent<TweenColor>();
        TweenColor sliderForeColor = m_slider.foregroundWidget.GetComponent<TweenColor>();
        
        // When active only the target color is set, so the tween's start color is whatever it was
        // configured with; when inactive both ends are set to fade from gray to dark gray.
        if ( m_active == true )
        {
            titleColor.to = m_activeColor;
            valueColor.to = m_activeColor;
            sliderBackColor.to = m_activeColor;
            sliderForeColor.to = m_activeColor;
        }
        else
        {
            titleColor.from = Color.gray;
            valueColor.from = Color.gray;
            sliderBackColor.from = Color.gray;
            sliderForeColor.from = Color.gray;
            
            titleColor.to = new Color(0.3f, 0.3f, 0.3f, 1.0f);
            valueColor.to = new Color(0.3f, 0.3f, 0.3f, 1.0f);
            sliderBackColor.to = new Color(0.3f, 0.3f, 0.3f, 1.0f);
            sliderForeColor.to = new Color(0.3f, 0.3f, 0.3f, 1.0f);
        }

        // Hover-out plays the same tweens in reverse, back toward their start color.
        if (on == true)
        {
            titleColor.PlayForward();
            valueColor.PlayForward();
            sliderBackColor.PlayForward();
            sliderForeColor.PlayForward();
        }
        else
        {
            titleColor.PlayReverse();
            valueColor.PlayReverse();
            sliderBackColor.PlayReverse();
            sliderForeColor.PlayReverse();
        }
        
        // Covers every child label, including m_title and m_value; the white shadow appears only
        // while hovered and active.
        UILabel[] labels = this.gameObject.GetComponentsInChildren<UILabel>();
        foreach ( UILabel label in labels )
        {    
            if ( on == true && m_active == true )
            {
                label.effectStyle = UILabel.Effect.Shadow;
                label.effectDistance = new Vector2(1.0f, 1.0f);
                label.effectColor = Color.white;
            }
            else
                label.effectStyle = UILabel.Effect.None;
        }
    }
    
    public void OnSliderChanged ()
    {
        // Example: value 0.456 gives 45.6, rounded to 46, shown as "46%".
        m_value.text = Mathf.RoundToInt(m_slider.value * 100.0f ).ToString() + "%";

        AudioController.Play("SFX_Menu_Slider");
    }
    
    public void LeftSelection ()
    {
        if ( m_active == false )
            return;
        
        // One step is 1/(numberOfSteps - 1); with 5 steps that is 0.25, so 0.5 becomes 0.25.
        m_slider.value = m_slider.value - (1.0f / (m_slider.numberOfSteps - 1));
    }
    
    public void RightSelection ()
    {
        if ( m_active == false )
            return;
        
        m_slider.value = m_slider.value + (1.0f / (m_slider.numberOfSteps - 1));
    }
}
