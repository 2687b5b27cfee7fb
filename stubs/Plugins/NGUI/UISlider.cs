// Stand-in for NGUI's UISlider: a progress bar that the player drags; the game sets its value by
// steps and listens to onChange.
public class UISlider : UIProgressBar
{
}
