/*
 * Backs the player profile screen: it fills ProfileView with energy, stars, coins and level
 * progress, and lists owned or timed permanents and tutorial-unlocked power-ups. It routes profile
 * buttons to the shop, energy refill and Facebook connect, tagging each call with a place string
 * built from the current scene name. Buying a power-up from the popup checks the gold coin
 * balance, applies the purchase through GamePurchasesManager, logs it, and redraws the screen with
 * Show. The popup's buy event is wired only in the menu scene, from Awake to OnDestroy.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;
using Assets.Scripts.CardsScreen.Controller;
using Assets.Scripts.CardsScreen.DataBase;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.Model.Level;
using BubbleBirds5.Model.Permanents;
using BubbleBirds5.Model.PowerUps;
using BubbleBirds5.Model.Profile;
using BubbleBirds5.Model.Tutorial;
using BubbleBirds5.TimerItems.Logic;
using BubbleBirds5.View;
using BubbleBirds5.View.PowerUps;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.GamePurchases;
using CalveVel.Profile;
using CalveVel.Tutorial;
using CalveVel.Users;
using Controller;
using Model.Rewards;

namespace BubbleBirds5.Controller
{
    public class PlayerProfileController : Singleton<PlayerProfileController>
    {
        [SerializeField]
        private ProfileView _view;
        [SerializeField]
        private PowerUpPopup _powerUpPopup;

        /// <summary>
        /// Either "Map" or "Game"; used as the prefix of the place strings sent with shop and
        /// connect calls, e.g. "Map.Profile".
        /// </summary>
        private string _currentScene;

        public void Awake()
        {
            // Any active scene whose name contains "Menu" counts as the map; every other scene
            // counts as the game.
            _currentScene = SceneManager.GetActiveScene().name.Contains("Menu") ? "Map" : "Game";

            // The popup is subscribed only on the map scene, and OnDestroy unsubscribes under the
            // same test; removing before adding avoids a double subscription.
            if(_currentScene == "Map")
            {
                _powerUpPopup.BuyButtonClicked -= PowerUpPopupBuyButtonClicked;
                _powerUpPopup.BuyButtonClicked += PowerUpPopupBuyButtonClicked;
            }
        }

        public void OnDestroy()
        {
            if(_currentScene == "Map")
            {
                _powerUpPopup.BuyButtonClicked -= PowerUpPopupBuyButtonClicked;
            }
        }

        public void Show()
        {
            // Values and inventory are rebuilt before the view is shown.
            UpdateParams();

            CheckTemporaryItems();

            _view.Show();
        }

        public void ShowShopPopup()
        {
            Singleton<Shop.ShopViewController>.Instance.Show(_currentScene + ".ProfileView");
        }

        public void ShowPowerUpPopup(PowerUp powerUp)
        {
            _powerUpPopup.PowerUp = powerUp;
            _powerUpPopup.Show();
        }

        public void Hide()
        {
            _view.Hide();
        }

        public void ConnectFb()
        {
            PermanentSingleton<ProfileController>.Instance.ConnectFB(ConnectFbCallback, _currentScene + ".Profile");
        }

        public void CurrencyBtnClick()
        {
            Singleton<Shop.ShopViewController>.Instance.Show(_currentScene + ".Profile");
        }

        public void EnergyBtnClick()
        {
            Singleton<Shop.RefillEnergyController>.Instance.RefillEnergy(_currentScene + ".Profile");
        }

        private void BuyPowerUp(IGamePurchase purchase,string gamePlace)
        {
            // The balance is read before the purchase is applied, so the logged value is the
            // amount held before spending.
            float prev = PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value;
            PermanentSingleton<GamePurchasesManager>.Instance.ApplyGamePurchase(purchase);
            PermanentSingleton<AnalyticsController>.Instance.LogGamePurchase(purchase, gamePlace, prev, 1);
        }

        private void PowerUpPopupBuyButtonClicked(IGamePurchase purchase, global::Model.Rewards.PowerUpReward reward)
        {
            float curCoins = PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency("goldCoins").Value;
            // Cost and balance are compared as floats; on success the place string is always
            // "Game.PowerUp", whatever the scene.
            if (curCoins >= purchase.Cost.Value)
            {
                BuyPowerUp(purchase, "Game.PowerUp");
                Show();
            }
            else
            {
                Singleton<Shop.ShopViewController>.Instance.Show(_currentScene + ".ProfileView");
                // Both values are truncated to int before subtracting: a cost of 100 with 40.7
                // coins logs a shortfall of 60 against a cost of 100.
                PermanentSingleton<AnalyticsController>.Instance.LogNotEnoughScreenPresented((int) purchase.Cost.Value - (int) curCoins, 
                    (int) purchase.Cost.Value, "PowerUp", (new PowerUp(reward.PowerUpType)).Type.ToString());
            }
        }

        private void ConnectFbCallback(Profile profile)
        {
            // With no profile the screen is left unchanged.
            if (profile == null)
            {
                return;
            }

            UpdateParams();
            CheckTemporaryItems();

            _view.SetUser(profile.User, false);
            // The inventory table is redrawn now and once more after 0.1 seconds through
            // UpdateTable.
            _view.UpdateInventoryTable();
            StartCoroutine(UpdateTable());
        }

        private void UpdateParams()
        {
            Profile profile = PermanentSingleton<ProfileController>.Instance.Current;
            int currentLocationID = PermanentSingleton<LevelController>.Instance.CurrentLocationID;
            Assets.Scripts.CardsScreen.Model.LocationStaticData locationStaticData =
                LocationDataBase.Instance.GetLocationStaticDataByLocationID(currentLocationID);
            Assets.Scripts.CardsScreen.Model.ILocationModel locationModel =
                LocationFactory.CreateLocationModel(locationStaticData);
            // allLvlCount counts levels across the whole database while totalLvlCount counts
            // completed levels in the current location only, giving text such as "12/300".
            int allLvlCount = LocationDataBase.Instance.TotalLevels();
            int totalLvlCount = locationModel.CompletedLevels;
            
            // The location lookups above run even without a profile; only the text update is
            // skipped.
            if (profile != null)
            {
                // Energy is shown out of 5 and stars out of 60, e.g. "3/5" and "27/60"; coins use
                // the invariant culture so the number format does not follow the device locale.
                _view.UpdateParams(
                    string.Format("{0}/{1}", PermanentSingleton<EnergyController>.Instance.Energy, 5),
                    string.Format("{0}/{1}", locationModel.TotalStarsOnLocation, 60),
                    profile.Currency.GetCurrency("goldCoins").Value.ToString(CultureInfo.InvariantCulture),
                    string.Format("{0}/{1}", totalLvlCount, allLvlCount));
            }

            // The energy button is locked whenever energy is 5 or more, even without a profile.
            _view.LockEnergyBtn(PermanentSingleton<EnergyController>.Instance.Energy >= 5);
        }

        private IEnumerator UpdateTable()
        {
            yield return new WaitForSeconds(0.1f);
            _view.UpdateInventoryTable();
        }

        private void CheckTemporaryItems()
        {
            // The inventory is rebuilt from scratch each time, so earlier entries are not listed
            // twice.
            _view.ClearInventory();

            // Every PermanentType value is checked, none included; a purchased one is listed with
            // zero time and the true flag, otherwise a timer item, if any, supplies its remaining
            // time with the false flag.
            foreach (PermanentType permanent in Enum.GetValues(typeof(PermanentType)))
            {
                if (PermanentSingleton<BubbleBirds5.Controller.Permanents.PermanentController>.Instance.IsPurchase(permanent))
                {
                    _view.AddInventoryItem(permanent, TimeSpan.FromSeconds(0), true);
                }
                else
                {
                    TimerItem item = TimerItemsController.Instance.GetTimerItem(permanent.ToString());
                    if (item != null)
                    {
                        _view.AddInventoryItem(permanent, item.RemaingTime, false);
                    }
                }
            }

            var powerUpsComponent = PermanentSingleton<ProfileController>.Instance.Current.PowerUps;

            // Power-ups appear only through the current tutorial's power-up strips; each strip
            // adds the item whose type equals its PowerUp, once per strip.
            foreach (PowerUpTutorialStrip strip in TutorialManager<BubbleBirds5.Model.Tutorial.Tutorial>.Instance.Current.GetStrips<PowerUpTutorialStrip>())
            {
                if (strip != null)
                {
                    foreach (PowerUpType type in Enum.GetValues(typeof(PowerUpType)))
                    {
                        if (strip.PowerUp == type)
                        {
                            // The last flag is true while the player's last reached level number
                            // is below the strip's level, e.g. last level 8 and strip level 10
                            // gives true.
                            _view.AddInventoryItem(new PowerUp(type), powerUpsComponent.GetPowerUpCount(type), (PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLocationLevelProgress().LevelNumber < Level.GetLevelNumber(strip.LevelID)));
                        }
                    }
                }
            }
        }
    }
}
