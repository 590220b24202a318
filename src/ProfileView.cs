/*
 * Profile popup showing the Facebook avatar or a connect button, the energy, stars, coins and
 * levels labels, a grid of power-up cards built from a prefab, and timers for two permanent items.
 * Its buttons forward to PlayerProfileController, and values come in from outside through
 * UpdateParams and the AddInventoryItem overloads. BeforeShow activates the object and refreshes
 * the user on each opening, and AfterHide deactivates it once hiding ends.
 */
using System;
using BubbleBirds5.Model.Permanents;
using BubbleBirds5.Model.PowerUps;
using BubbleBirds5.Model.Profile;
using BubbleBirds5.View.Facebook;
using UnityEngine;
using CalveVel.Users;
using CalveVel.View.Popups;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Permanents;

public class ProfileView : PopupAnimated
{
    [SerializeField]
    private UIButton _closeButton;

    [SerializeField]
    private UIButton _fbConnectButton;

    [SerializeField]
    private AvatarControl _avatarControl;

    [SerializeField]
    private UILabel _energyLabel;

    [SerializeField]
    private UILabel _starsLabel;

    [SerializeField]
    private UILabel _coinsLabel;

    [SerializeField]
    private UILabel _levelsLabel;

    [SerializeField]
    private UIButton _currencyBtn;

    [SerializeField]
    private UIButton _energyBtn;

    [SerializeField]
    private UISprite _unlimSprite;

    [SerializeField]
    private PlayerInventoryItem _inventoryItemPrefab;

    [SerializeField]
    private UITable _inventoryContainer;

    [SerializeField]
    private UIGrid _powerUpsTabel;

    [SerializeField]
    private ProfilePermanentView AimPermanent;
    [SerializeField]
    private ProfilePermanentView SuperBirdPermanent;


    /// <summary>
    /// Number of power-up cards added since the last ClearInventory; Start also sets it to 0.
    /// </summary>
    private int _inventoryCount; 

    // Use this for initialization
    public void Start ()
	{
        _closeButton.onClick.Add(new EventDelegate(OnCloseButtonClick));
        _fbConnectButton.onClick.Add(new EventDelegate(OnConnectButtonClick));

        Profile profile = PermanentSingleton<ProfileController>.Instance.Current;
        // A non-Facebook profile leaves the connect button visible.
        if (profile != null && profile.User.Type == UserType.Facebook)
        {
            SetUser(profile.User);
        }

        _inventoryCount = 0;

        _currencyBtn.onClick.Add(new EventDelegate(CurrencyBtnClick));
        _energyBtn.onClick.Add(new EventDelegate(EnergyBtnClick));
	}

    private void CurrencyBtnClick()
    {
        Singleton<PlayerProfileController>.Instance.CurrencyBtnClick();
    }

    private void EnergyBtnClick()
    {
        Singleton<PlayerProfileController>.Instance.EnergyBtnClick();
    }

    private void SubmenuChanged()
    {
    }

    private void OnCloseButtonClick()
    {
        Hide();
    }

    private void OnConnectButtonClick()
    {
        Singleton<PlayerProfileController>.Instance.ConnectFb();
    }

    public void LockEnergyBtn(bool isLocked)
    {
        _energyBtn.isEnabled = !isLocked;
    }

    public void UpdateParams(string energy, string stars, string coins, string levels)
    {
        _starsLabel.text = stars;
        _coinsLabel.text = coins;
        _levelsLabel.text = levels;

        // With unlimited lives active, the energy number is replaced by the unlim sprite and the
        // energy button is hidden; the inner IsActive call repeats the outer check, so it passes
        // false here.
        if (PermanentSingleton<PermanentController>.Instance.IsActive(PermanentType.UnlimLives))
        {
            _energyLabel.text = string.Empty;

            NGUITools.SetActive(_unlimSprite.gameObject, true);
            NGUITools.SetActive(_energyBtn.gameObject, !PermanentSingleton<PermanentController>.Instance.IsActive(PermanentType.UnlimLives));
        }
        else
        { 
            NGUITools.SetActive(_unlimSprite.gameObject, false);
            NGUITools.SetActive(_energyBtn.gameObject, true);

            _energyLabel.text = energy; 
        }
    }

    public void AddInventoryItem(PermanentType type, System.TimeSpan time, bool isUnlimited)
    {
        // Only ExtendAimer and SuperBird have a view here; any other type is ignored.
        if (type == PermanentType.ExtendAimer)
        {
            // If the view's Start has not run yet, init marks it as set up so Start no longer
            // hides it.
            NGUITools.SetActive(AimPermanent.gameObject, true);
            AimPermanent.init(time, isUnlimited);
        }


        if (type == PermanentType.SuperBird)
        {
            NGUITools.SetActive(SuperBirdPermanent.gameObject, true);
            SuperBirdPermanent.init(time, isUnlimited);
        }
    }

    public void AddInventoryItem(PowerUp powerup, int count, bool isLocked)
    {
        // The card is created as a child of the grid, and repositionNow asks the grid to lay it
        // out again.
        PlayerInventoryItem item = Instantiate<PlayerInventoryItem>(_inventoryItemPrefab, _powerUpsTabel.transform);
        item.Init(GetSpriteName(powerup.Type), powerup, count, isLocked);

        _powerUpsTabel.repositionNow = true;
        _inventoryCount++;
    }

    public string GetSpriteName(PermanentType type)
    {
        switch (type)
        {
            case PermanentType.ExtendAimer:
                return "permanentAim";
            case PermanentType.NoAds:
                return "permanentNoAds";
            case PermanentType.SuperBird:
                return "permanentSuperBird";
            case PermanentType.UnlimLives:
                return "permanentUnlimLives";
            // Any unlisted type, including values outside the enum, falls back to the
            // unlimited-lives sprite.
            default:
                return "permanentUnlimLives";
        }
    }

    public string GetSpriteName(PowerUpType type)
    {
        switch (type)
        {
            case PowerUpType.Rainbow:
                return "powerupRainbow";
            case PowerUpType.Fire:
                return "powerupFire";
            case PowerUpType.Bomb:
                return "powerupBomb";
        }

        // Power-up types not listed above get "bombOn".
        return "bombOn";
    }

    public void UpdateInventoryTable()
    {
        // Reposition lays the table out now, and repositionNow makes it do so again on its next
        // update.
        _inventoryContainer.Reposition();
        _inventoryContainer.repositionNow = true;
    }

    public void ClearInventory()
    {
        foreach (Transform item in _powerUpsTabel.transform)
        {
            // Only children with a PlayerInventoryItem are destroyed; other children of the grid
            // stay. Destroy takes effect at the end of the frame, so the children remain in place
            // while the loop runs.
            if (item.gameObject.GetComponent<PlayerInventoryItem>() != null)
            {
                Destroy(item.gameObject);
            }
        }

        _inventoryCount = 0;
        _powerUpsTabel.repositionNow = true;
    }

    public void SetUser(User user, bool animationEnabled = false)
    {
        // Non-Facebook users change nothing.
        if (user.Type == UserType.Facebook)
        {
            NGUITools.SetActive(_fbConnectButton.gameObject, false);
            _avatarControl.SetUser(user, animationEnabled);
        }
    }

    public override void Show()
    {   
        base.Show();
    }

    public override void BeforeShow()
    {   
        base.BeforeShow();

        // Re-reading the profile here picks up a Facebook login made after Start.
        Profile profile = PermanentSingleton<ProfileController>.Instance.Current;
        if (profile != null && profile.User.Type == UserType.Facebook)
        {
            SetUser(profile.User);
        }

        NGUITools.SetActiveSelf(gameObject, true);
    }

    public override void AfterShow()
    {   
        base.AfterShow();
    }

    public override void AfterHide()
    {   
        base.AfterHide();
        // Deactivates the object only after the base hide has run.
        NGUITools.SetActiveSelf(gameObject, false);
    }


}
