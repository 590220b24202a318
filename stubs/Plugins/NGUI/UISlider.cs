// Stand-in for NGUI's UISlider: a progress bar the user could drag; holds its value only.
public class UISlider : UIProgressBar
{
}
