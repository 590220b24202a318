// Stand-in for NGUI's UIScrollBar: a progress bar whose value is the scroll position; holds its value only.
public class UIScrollBar : UIProgressBar
{
}
