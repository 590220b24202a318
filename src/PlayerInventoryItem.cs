/*
 * One power-up card in the profile inventory. Init sets the icon, the power-up's name and either a
 * count, a plus sign or a lock. A click on the buy button, registered in Start, asks
 * PlayerProfileController to show the popup for that power-up.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Model.PowerUps;
using UnityEngine;
using CalveVel.Helpers.Singleton;

public class PlayerInventoryItem : MonoBehaviour
{
    [SerializeField]
    private UILabel _valueLabel;

    [SerializeField]
    private GameObject _plusSprite;

    [SerializeField]
    private UISprite _icon;

    [SerializeField]
    private UIButton _buyButton;

    [SerializeField]
    private UILabel _name;

    [SerializeField]
    private GameObject _lock;

    private System.TimeSpan _curentTime;
    private System.DateTime _startTime;

    private string Name
    {
        get
        {
            if (_powerUp != null)
            {
                return _powerUp.Name;
            }

            // Without a power-up the name label is set to an empty string.
            return string.Empty;
        }
    }

    private string Description
    {
        get
        {
            if (_powerUp != null)
            {
                return _powerUp.Desciption;
            }

            return string.Empty;
        }
    }

    // Use this for initialization
    public void Start()
    {
        _buyButton.onClick.Add(new EventDelegate(BuyButtonClick));
    }

    private void BuyButtonClick()
    {
        // Clicks before Init, or after Init with a null power-up, do nothing.
        if (_powerUp != null)
        {
            Singleton<PlayerProfileController>.Instance.ShowPowerUpPopup(_powerUp);
        }
    }

    private PowerUp _powerUp;
    public void Init(string spriteName, PowerUp powerup, int count, bool isLocked = false)
    {
        _powerUp = powerup;
        if (isLocked)
        {
            NGUITools.SetActive(_lock, true);
            NGUITools.SetActive(_valueLabel.gameObject, false);
            NGUITools.SetActive(_plusSprite, false);

            _buyButton.isEnabled = false;
        }
        else
        {
            _buyButton.isEnabled = true;
            NGUITools.SetActive(_lock, false);
            // A count of 0 or below shows the plus sign in place of the number; a count of 3 shows
            // the label "3".
            if (count > 0)
            {
                NGUITools.SetActive(_valueLabel.gameObject, true);
                _valueLabel.text = count.ToString();

                NGUITools.SetActive(_plusSprite, false);
            }
            else
            {
                NGUITools.SetActive(_valueLabel.gameObject, false);
                NGUITools.SetActive(_plusSprite, true);
            }
        }

        _name.text = Name;

        _icon.spriteName = spriteName;
    }
}
