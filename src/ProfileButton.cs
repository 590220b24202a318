/*
 * Profile button with two badges. The common badge is stored in ObscuredPrefs so it persists
 * between runs; it is set when a permanent item becomes active and cleared when the button is
 * clicked. The timer badge is not stored: it is recomputed on enable and on every timer event for
 * a permanent, and is shown while any permanent has a timer item.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.TimerItems.Logic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using CalveVel.Helpers.Singleton;

public class ProfileButton : MonoBehaviour
{
    [SerializeField]
    private UIButton _button;
    [SerializeField]
    private GameObject _objCommonNotif;
    [SerializeField]
    private GameObject _objTimerNotif;

    private bool ShowCommonNotif
    {
        set
        {
            if (_objCommonNotif != null)
            {
                _objCommonNotif.SetActive(value);
            }

            // Every assignment writes and saves the flag, even when the value is unchanged.
            ObscuredPrefs.SetInt("keyProfileNotifCommon", value ? 1 : 0);
            ObscuredPrefs.Save();
        }

        get
        {
            return ObscuredPrefs.GetInt("keyProfileNotifCommon", 0) == 1;
        }
    }

    private bool ShowTimerNotif
    {
        set
        {
            // Reading the getter compares against the object's current activeSelf, so the object
            // is toggled only when the state differs.
            if (_objTimerNotif != null && ShowTimerNotif != value)
            {
                _objTimerNotif.SetActive(value);
            }
        }

        get
        {
            return _objTimerNotif && _objTimerNotif.activeSelf;
        }
    }

    public void Start()
    {
        _button.onClick.Add(new EventDelegate(OnButtonClick));
    }

    private void OnEnable()
    {
        GEvents.AddListener<GE_TimerItem.ActiveItem>(OnChangeActiveTimer);
        // Assigning the stored value to itself re-applies it to the badge object each time the
        // button is enabled.
        ShowCommonNotif = ShowCommonNotif;
        CheckOnTimerNotif();
    }

    private void OnDisable()
    {
        GEvents.RemoveListener<GE_TimerItem.ActiveItem>(OnChangeActiveTimer);
    }

    private void OnButtonClick()
    {
        PermanentSingleton<Controller.AnalyticsController>.Instance.LogButtonClick("profile");
        Singleton<PlayerProfileController>.Instance.Show();

        if (ShowCommonNotif)
        {
            ShowCommonNotif = false;
        }
    }

    private void OnChangeActiveTimer(GE_TimerItem.ActiveItem data)
    {
        // Timer events for ids that are not permanents are ignored.
        if (PermanentSingleton<PermanentController>.Instance.IsPermanent(data.id))
        {
            if (data.isActive)
            {
                CheckOnCommonNotif();
            }

            CheckOnTimerNotif();
        }
    }

    private void CheckOnTimerNotif()
    {
        bool show = false;
        foreach (PermanentController.ConvertInfoType idP in PermanentSingleton<PermanentController>.Instance.DataAllPermanent)
        {
            // Stops at the first permanent whose timer item exists.
            if (PermanentSingleton<TimerItemsController>.Instance.GetTimerItem(idP.idPermanent) != null)
            {
                show = true;
                break;
            }
        }

        ShowTimerNotif = show;
    }

    private void CheckOnCommonNotif()
    {
        ShowCommonNotif = true;
    }
}
