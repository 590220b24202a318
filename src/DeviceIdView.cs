/*
 * On Start, shows the device ID in a label, with the bundle version and actual bundle version
 * appended when _isFull is set. A click copies the ID to the clipboard and reports a notification
 * event.
 */
using UnityEngine;
using BubbleBirds5.GlobalEvents;

public class DeviceIdView : MonoBehaviour
{
    [SerializeField] private bool _isFull;
    [SerializeField] private UILabel _lbInfo;
    [SerializeField] private UIEventTrigger _eventTrigger;

    void Start()
	{
        if (_eventTrigger != null)
        {
            // Clears any existing delegates so only OnClickId runs on click.
            _eventTrigger.onClick.Clear();
            _eventTrigger.onClick.Add(new EventDelegate(OnClickId));
        }

        string deviceID = string.Empty;
        if (_isFull)
        {
            deviceID = string.Format("{0}, {1}, {2}", UIDUtility.GetDeviceID(), BuildDataSettings.Get.bundleVersion, BuildDataSettings.Get.ActualVersionBundle);
        }
        else
        {
            deviceID = string.Format("{0}", UIDUtility.GetDeviceID());
        }
        // Unlike the trigger, _lbInfo is not null-checked and must be assigned.
        _lbInfo.text = deviceID;
	}

    private void OnClickId()
    {
        // Copies only the bare ID, even when the label shows the full text.
        UniClipboard.SetText(UIDUtility.GetDeviceID());
        GE_Common.Notification data = new GE_Common.Notification();
        data.title      = "ID copied to the clipboard";
        data.desription = UIDUtility.GetDeviceID();
        GEvents.Report(data, null);
    }
}
