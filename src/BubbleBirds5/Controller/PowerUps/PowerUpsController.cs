/*
 * Connects the in-game power-up bar and its purchase popup to the nest, the profile's power-up
 * counts and global game events. Tapping a bar item loads that power-up into the nest, or unloads
 * it if it is already loaded, and an item with no stock opens the popup. The popup's buy button
 * either applies the purchase or sends the player to the shop. When the profile count changes, the
 * shown count becomes that count minus the power-ups held in nest slots 0 and 1. The profile count
 * drops by one whenever the nest reports a power-up bullet type. Init attaches the handlers, and
 * the view and popup setters and Dispose detach them again.
 */
using BubbleBirds5.Game;
using BubbleBirds5.Model.PowerUps;
using BubbleBirds5.Settings;
using BubbleBirds5.View.PowerUps;
using I2.Loc;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.GamePurchases;

namespace BubbleBirds5.Controller.PowerUps
{
    public class PowerUpsController : Singleton<PowerUpsController>
    {
        [SerializeField]
        private PowerUpsView _powerUpsView;

        [SerializeField]
        private PowerUpPopup _powerUpPopup;

        /// <summary>
        /// Raised with the power-up type when a bird is launched carrying a power-up bullet;
        /// Dispose clears every subscriber.
        /// </summary>
        public event System.Action<PowerUpType> PowerUpUsed;

        public PowerUpsView PowerUpsView
        {
            get { return _powerUpsView; }
            set
            {
                // Handlers come off before the swap because SetPowerUpsHandlers also re-adds the
                // global event handlers, and adding the same delegate twice would make it fire
                // twice.
                RemovePowerUpsHandlers();
                _powerUpsView = value;
                SetPowerUpsHandlers();
            }
        }

        public PowerUpPopup PowerUpPopup
        {
            get { return _powerUpPopup; }
            set
            {
                // Same detach, swap, reattach order as PowerUpsView, so the old popup stops
                // triggering purchases.
                RemovePowerUpPopupHandlers();
                _powerUpPopup = value;
                SetPowerUpPopupHandlers();
            }
        }

        /// <summary>
        /// LevelLoadedAction and OnSetPowerUp are subscribed only here and removed only in Dispose;
        /// the property setters leave them alone.
        /// </summary>
        public override void Init()
        {
            SetPowerUpsHandlers();
            SetPowerUpPopupHandlers();
            GameEventManager.Instance.LevelLoadedAction += ApplyProperties;
            GameEventManager.Instance.OnSetPowerUp += OnAddNewPowerUps;
        }

        /// <summary>
        /// On level load, hands the view the current level, the profile's power-up counts and the
        /// tutorial state so it can set up its items.
        /// </summary>
        private void ApplyProperties()
        {
            if (PowerUpsView != null)
                PowerUpsView.SetPowerUps(LevelController.Instance.CurrentLevel, ProfileController.Instance.Current.PowerUps, 
                    ProfileController.Instance.Current.Tutorial, CalveVel.Tutorial.TutorialManager<Model.Tutorial.Tutorial>.Instance.Current);
        }

        /// <summary>
        /// Runs on LevelReadyAction and re-enables the bar for the new level when a view is
        /// assigned.
        /// </summary>
        private void CheckPowerups()
        {
            if (PowerUpsView != null)
                EnablePowerUps();
        }

        private void EnablePowerUps()
        {
            PowerUpsView.Enabled = true;
            PowerUpsView.EnableEvents = true;
        }

        /// <summary>
        /// Public counterpart of EnablePowerUps; unlike CheckPowerups it does not check for a
        /// missing view.
        /// </summary>
        public void DisablePowerUps()
        {
            PowerUpsView.Enabled = false;
            PowerUpsView.EnableEvents = false;
        }

        private void SetPowerUpsHandlers()
        {
            // The global subscriptions below are added on every call, so each call needs a
            // matching RemovePowerUpsHandlers first to avoid duplicates.
            GameEventManager.Instance.BirdLaunchAction += InstanceOnBirdLaunchAction;
            GameNestController.Instance.BulletTypeUpdateAction += InstanceOnBulletTypeUpdateAction;
            // A profile with no power-up collection yet gets no count-change tracking.
            if (ProfileController.Instance.Current.PowerUps != null)
                ProfileController.Instance.Current.PowerUps.PowerUpCountChanged += PowerUpsOnPowerUpCountChanged;
            GameEventManager.Instance.WinAnimationStartedAction += InstanceOnWinAnimationStartedAction;
            GameEventManager.Instance.LevelCompleteAction += DisableEvents;
            GameEventManager.Instance.LevelReadyAction += EnableEvents;
            GameEventManager.Instance.LevelReadyAction += CheckPowerups;

            if (PowerUpsView != null)
            {
                PowerUpsView.ItemClicked += PowerUpsViewOnItemClicked;
                PowerUpsView.PlusClicked += PowerUpsViewOnPlusClicked;
                // OnSetPowerUpToNest reuses the click handler, so it toggles in the same way as a
                // tap.
                PowerUpsView.OnSetPowerUpToNest += PowerUpsViewOnItemClicked;
                GameEventManager.Instance.LevelRestartInitAction += PowerUpsView.ResetItemsCounter;
            }
        }

        private void DisableEvents()
        {
            PowerUpsView.EnableEvents = false;
        }

        private void EnableEvents()
        {
            PowerUpsView.EnableEvents = true;
        }

        /// <summary>
        /// Convert throws for bullets that are not power-ups, and the bare catch drops those
        /// launches; it also swallows any exception thrown by PowerUpUsed subscribers.
        /// </summary>
        private void InstanceOnBirdLaunchAction(BulletType bulletType)
        {
            try
            {
                var powerUpType = Convert(bulletType);
                if (PowerUpUsed != null)
                    PowerUpUsed(powerUpType);
            }
            catch
            {
            }
        }

        private void PowerUpsViewOnPlusClicked(PowerUpViewItem powerUpViewItem)
        {
            PowerUpPopup.PowerUp = powerUpViewItem.PowerUp;
            PowerUpPopup.Show();
        }

        private void InstanceOnWinAnimationStartedAction()
        {
            PowerUpsView.EnableEvents = false;
        }

        private void OnAddNewPowerUps(PowerUpType powerUpType)
        {
            var powerUpViewItem = PowerUpsView.GetItem(powerUpType);
            if (powerUpViewItem != null)
                SetPowerUp(powerUpViewItem);
        }

        /// <summary>
        /// Sets the shown count to the new profile count i minus the power-ups already loaded in
        /// nest slots 0 and 1. For example, i = 3 for Bomb with both slots holding bombs gives
        /// ignored[Bomb] = 2 and a shown count of 1. A slot holding an ordinary bullet throws in
        /// Convert and is skipped.
        /// </summary>
        private void PowerUpsOnPowerUpCountChanged(PowerUpType powerUpType, int i)
        {
            // Maps each power-up type to the number of nest slots that currently hold it.
            var ignored = new System.Collections.Generic.Dictionary<PowerUpType, int>();
            try
            {
                var bulletType = Convert(GameNestController.Instance.GetBulletType(0));
                ignored.Add(bulletType, 1);
            }
            catch (System.ArgumentException)
            {
            }
            try
            {
                var bulletType = Convert(GameNestController.Instance.GetBulletType(1));
                if (!ignored.ContainsKey(bulletType))
                    ignored.Add(bulletType, 1);
                else
                    ignored[bulletType] += 1;
            }
            catch (System.ArgumentException)
            {
            }

            var newCount = i;
            if (ignored.ContainsKey(powerUpType))
            {
                newCount -= ignored[powerUpType];
            }

            var item = PowerUpsView.GetItem(powerUpType);
            if (item != null)
                item.Count = newCount;

            ignored.Clear();
        }

        /// <summary>
        /// Whenever the nest switches to a power-up bullet, one is taken from the profile count;
        /// ordinary bullets throw in Convert and leave the profile untouched.
        /// </summary>
        private void InstanceOnBulletTypeUpdateAction(BulletType bulletType)
        {
            try
            {
                var powerUpType = Convert(bulletType);
                ProfileController.Instance.Current.PowerUps.SetPowerUpCount(powerUpType, ProfileController.Instance.Current.PowerUps.GetPowerUpCount(powerUpType) - 1);
            }
            catch (System.ArgumentException)
            {
            }
        }

        private void PowerUpsViewOnItemClicked(PowerUpViewItem powerUpViewItem)
        {
            // Taps are ignored while the nest is animating.
            if (GameNestController.Instance.GetAnimationBlock())
                return;

            try
            {
                // If the bird in slot 0 already holds this power-up, the tap cancels it: the item
                // gets its count back and the nest drops the power-up.
                var powerUpType = Convert(GameNestController.Instance.GetBird(0).CurrentBulletType);
                if (powerUpType == powerUpViewItem.PowerUp.Type)
                {
                    powerUpViewItem.Count += 1;
                    GameNestController.Instance.RemovePowerUp();
                    return;
                }

                SetPowerUp(powerUpViewItem);
            }
            catch (System.ArgumentException)
            {
                // A non-power-up bullet in slot 0 makes Convert throw, meaning no power-up is
                // loaded, so the tap loads the clicked one.
                SetPowerUp(powerUpViewItem);
            }
        }

        /// <summary>
        /// With stock, loads the power-up and passes SetPowerupCount so the nest can hand counts
        /// back later. With zero stock it opens the purchase popup for that type instead.
        /// </summary>
        private void SetPowerUp(PowerUpViewItem powerUpViewItem)
        {
            if (powerUpViewItem.Count > 0)
            {
                GameNestController.Instance.SetPowerUp(Convert(powerUpViewItem.PowerUp.Type), SetPowerupCount);
                powerUpViewItem.Count -= 1;
            }
            else
            {
                PowerUpPopup.PowerUp = powerUpViewItem.PowerUp;
                PowerUpPopup.Show();
            }
        }

        /// <summary>
        /// Callback given to the nest; it adds count back to the matching item and ignores zero or
        /// negative counts.
        /// </summary>
        public void SetPowerupCount(BulletType powerUpType, int count)
        {
            if (count > 0)
            {
                var powerUpViewItem = PowerUpsView.GetItem(Convert(powerUpType));
                powerUpViewItem.Count += count;
            }
        }

        /// <summary>
        /// Only bomb, fire and rainbow bullets map to power-ups. Any other bullet type throws
        /// ArgumentException, which the handlers above catch to mean "not a power-up".
        /// </summary>
        public PowerUpType Convert(BulletType bulletType)
        {
            switch (bulletType)
            {
                case BulletType.TypeBomb:
                    return PowerUpType.Bomb;
                case BulletType.TypeFire:
                    return PowerUpType.Fire;
                case BulletType.TypeRainbow:
                    return PowerUpType.Rainbow;
                default:
                    throw new System.ArgumentException("It is not powerup");
            }
        }

        /// <summary>
        /// Reverse mapping; an unmatched power-up type falls back to BulletType.Green instead of
        /// throwing.
        /// </summary>
        public BulletType Convert(PowerUpType powerUpType)
        {
            switch (powerUpType)
            {
                case PowerUpType.Bomb:
                    return BulletType.TypeBomb;
                case PowerUpType.Fire:
                    return BulletType.TypeFire;
                case PowerUpType.Rainbow:
                    return BulletType.TypeRainbow;
                default:
                    return BulletType.Green;
            }
        }
        /// <summary>
        /// Each singleton is checked with Exist before unsubscribing, so this can run during
        /// teardown after some of them no longer exist.
        /// </summary>
        private void RemovePowerUpsHandlers()
        {
            if (GameNestController.Exist)
                GameNestController.Instance.BulletTypeUpdateAction -= InstanceOnBulletTypeUpdateAction;
            if (ProfileController.Exist && ProfileController.Instance.Current != null && ProfileController.Instance.Current.PowerUps != null)
                ProfileController.Instance.Current.PowerUps.PowerUpCountChanged -= PowerUpsOnPowerUpCountChanged;
            if (GameEventManager.Exist)
            {
                GameEventManager.Instance.WinAnimationStartedAction -= InstanceOnWinAnimationStartedAction;
                GameEventManager.Instance.BirdLaunchAction -= InstanceOnBirdLaunchAction;
                GameEventManager.Instance.LevelCompleteAction -= DisableEvents;
                GameEventManager.Instance.LevelReadyAction -= EnableEvents;
                // CheckPowerups is attached in SetPowerUpsHandlers, so swapping the view detaches
                // and reattaches it.
                GameEventManager.Instance.LevelReadyAction -= CheckPowerups;
            }

            if (PowerUpsView != null)
            {
                PowerUpsView.ItemClicked -= PowerUpsViewOnItemClicked;
                PowerUpsView.PlusClicked -= PowerUpsViewOnPlusClicked;
                PowerUpsView.OnSetPowerUpToNest -= PowerUpsViewOnItemClicked;
                if (GameEventManager.Exist)
                    GameEventManager.Instance.LevelRestartInitAction -= PowerUpsView.ResetItemsCounter;
            }
        }

        private void SetPowerUpPopupHandlers()
        {
            if (PowerUpPopup != null)
            {
                PowerUpPopup.BuyButtonClicked += PowerUpPopupOnBuyButtonClicked;
            }
        }

        /// <summary>
        /// Compares the gold coin balance with the price. With enough coins it buys and closes the
        /// popup; otherwise the shop opens and the shortfall is logged, e.g. a cost of 100 with 60
        /// coins logs 40.
        /// </summary>
        private void PowerUpPopupOnBuyButtonClicked(IGamePurchase purchase, global::Model.Rewards.PowerUpReward reward)
        {
            var coinsBefore = ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value;
            if (coinsBefore >= purchase.Cost.Value)
            {
                BuyPowerUp(purchase, "Game.PowerUp");
                PowerUpPopup.Hide();
            }
            else
            {
                Shop.ShopViewController.Instance.Show("Game.PowerUpPopup");
                global::Controller.AnalyticsController.Instance.LogNotEnoughScreenPresented((int)purchase.Cost.Value - (int)coinsBefore, (int)purchase.Cost.Value, "PowerUp",
                    new PowerUp(reward.PowerUpType).Type.ToString());
            }
        }

        /// <summary>
        /// The balance is read before ApplyGamePurchase so analytics gets the pre-purchase amount.
        /// A power-up reward's type is then passed to ReportSetPowerUp.
        /// </summary>
        private void BuyPowerUp(IGamePurchase purchase, string gamePlace)
        {
            var coinsBefore = ProfileController.Instance.Current.Currency.GetCurrency("goldCoins").Value;
            GamePurchasesManager.Instance.ApplyGamePurchase(purchase);
            global::Controller.AnalyticsController.Instance.LogGamePurchase(purchase, gamePlace, coinsBefore, 1);
            if (purchase.Reward is global::Model.Rewards.PowerUpReward)
            {
                GameEventManager.Instance.ReportSetPowerUp((purchase.Reward as global::Model.Rewards.PowerUpReward).PowerUpType);
            }
        }

        private void RemovePowerUpPopupHandlers()
        {
            if (PowerUpPopup != null)
            {
                PowerUpPopup.BuyButtonClicked -= PowerUpPopupOnBuyButtonClicked;
            }
        }

        /// <summary>
        /// Detaches everything Init attached and drops all PowerUpUsed listeners before the base
        /// singleton cleanup.
        /// </summary>
        public override void Dispose()
        {
            RemovePowerUpPopupHandlers();
            RemovePowerUpsHandlers();
            if (GameEventManager.Exist)
            {
                GameEventManager.Instance.LevelLoadedAction -= ApplyProperties;
                GameEventManager.Instance.OnSetPowerUp -= OnAddNewPowerUps;
            }
            PowerUpUsed = null;
            base.Dispose();
        }
    }
}
