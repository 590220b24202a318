/*
 * Counts down a permanent item's remaining time in a label, subtracting once per frame the real
 * time since the previous frame. init must run before the first Start, or Start hides the object;
 * an unlimited item hides the label and never counts.
 */
using UnityEngine;

public class ProfilePermanentView : MonoBehaviour
{
    [SerializeField]
    private UILabel _timeLabel;

    private bool _isUnlim;

    private System.TimeSpan _curentTime;
    private System.DateTime _startTime;
    private bool _isInited = false;

    // Use this for initialization
    public void Start()
    {
        if (_isInited == false)
        {
            NGUITools.SetActive(gameObject, false);
        }
    }

    public void init(System.TimeSpan time, bool isUnlim = false)
    {
        _curentTime = time;
        _isUnlim = isUnlim;
        _startTime = System.DateTime.Now;

        _isInited = true;

        if (_isUnlim)
        {
            NGUITools.SetActive(_timeLabel.gameObject, false);
        }
        else
        {
            NGUITools.SetActive(_timeLabel.gameObject, true);
        }
    }

    // Update is called once per frame
    public void Update()
    {
        if (!_isUnlim)
        {
            if (_curentTime.TotalSeconds > 0)
            {
                // Hours use TotalHours so they go past 24: 26 h 3 min 4 s shows as 26:03:04.
                _timeLabel.text = System.String.Format("{0:D2}:{1:D2}:{2:D2}", (int)_curentTime.TotalHours, _curentTime.Minutes, _curentTime.Seconds);

                _curentTime -= System.TimeSpan.FromSeconds((System.DateTime.Now - _startTime).TotalSeconds);
                _startTime = System.DateTime.Now;
            }
            else
            {
                // At zero or below the label is hidden and stays so until init is called again.
                NGUITools.SetActive(_timeLabel.gameObject, false);
            }
        }
    }
}
