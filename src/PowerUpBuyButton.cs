/*
 * Binds one buy button to a purchase id. Init finds the purchase in the current purchases
 * container, keeps its reward as a PowerUpReward, and fills the count, price and icon. A click
 * hands the purchase and reward to the callback from Init, so the button itself does no buying.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using Model.Rewards;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.GamePurchases;

public class PowerUpBuyButton : MonoBehaviour
{
    [SerializeField]
    private UIButton _button;

    [SerializeField]
    private UILabel _priceLabel;

    [SerializeField]
    private UILabel _countLabel;

    [SerializeField]
    private UISprite _sprite;

    private System.Action<IGamePurchase, PowerUpReward> _buyCallback;
    private IGamePurchase _currentPurchase;
    private PowerUpReward _rewards;
    private string _idLocalPurchase;

    public void Start()
    {
        // Added in Start, so the handler is attached once for the button's lifetime, however many
        // times Init runs.
        _button.onClick.Add(new EventDelegate(BuyButtonOnClick));
    }

    public void Init(string idPurchase, System.Action<IGamePurchase, PowerUpReward> buyCallback)
    {
        _buyCallback = buyCallback;
        _idLocalPurchase = idPurchase;
        _currentPurchase = PermanentSingleton<GamePurchasesManager>.Instance.CurrentContainer.GetItem(_idLocalPurchase);
        if (_currentPurchase != null)
        {
            // The as cast turns a reward of any other type into null, which PowerUpPopup then
            // drops.
            _rewards = _currentPurchase.Reward as PowerUpReward;
            RefreshUI();
        }
        else
        {
            Debug.LogError("Error id local purchase: " + idPurchase);
        }
    }

    private void BuyButtonOnClick()
    {
        if (_buyCallback != null)
            _buyCallback(_currentPurchase, _rewards);
    }

    private void RefreshUI()
    {
        // A reward of 3 shows "X 3", and the int cast drops any fraction of the cost, so 4.9 shows
        // "4".
        _countLabel.text = "X " + _rewards.Count;
        _priceLabel.text = ((int)_currentPurchase.Cost.Value).ToString();
        // The power-up type is converted before the reward controller looks up the icon name.
        _sprite.spriteName = PermanentSingleton<RewardApplyController>.Instance.GetNameIconForReward(RewardApplyController.ConvertPowerUp(_rewards.PowerUpType));
    }
}
