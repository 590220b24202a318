/*
 * Shows a popup that offers purchase packs for one power-up. Setting PowerUp fills the name and
 * description labels. Show then asks the shop controller for that power-up's purchase ids, binds
 * up to three buy buttons to them, shows the gold coin row only when the active scene name
 * contains "Game", and replaces the tutorial prefab with the one at the power-up's resource path.
 * A buy click is forwarded as BuyButtonClicked with the purchase and its reward, and the
 * subscriber does the buying. PowerUp must be assigned before Show, because Show and
 * UpdateTutorial read its type and path.
 */
using System.Collections.Generic;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using BubbleBirds5.Model.PowerUps;
using Model.Rewards;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.GamePurchases;
using CalveVel.View;
using CalveVel.View.Popups;

namespace BubbleBirds5.View.PowerUps
{
    public class PowerUpPopup : PopupAnimated
    {
        /// <summary>
        /// Raised with the purchase and its power-up reward when a buy button is clicked, and only
        /// when the reward is not null.
        /// </summary>
        public event System.Action<IGamePurchase, PowerUpReward> BuyButtonClicked;

        [SerializeField]
        private UIButton _closeButton;

        [SerializeField]
        private PowerUpBuyButton[] _buyButtons;

        [SerializeField]
        private UILabel _powerUpDescriptionLabel;

        [SerializeField]
        private UILabel _powerUpNameLabel;

        [SerializeField]
        private Transform _anchorTutorial;

        [SerializeField]
        private UILabel _coinsLabel;

        /// <summary>
        /// Tutorial instance now under _anchorTutorial, kept so the next UpdateTutorial can destroy
        /// it before it adds a new one.
        /// </summary>
        private GameObject _curTutorial;
        private PowerUp _powerUp;
        public PowerUp PowerUp
        {
            get { return _powerUp; }
            set
            {
                // Both labels update on each assignment, so they always show the last power-up
                // set; assigning null throws on the Name read.
                _powerUp = value;
                _powerUpNameLabel.text = _powerUp.Name;
                _powerUpDescriptionLabel.text = _powerUp.Desciption;
            }
        }

        [Header("Resize window")]
        [SerializeField]
        private UISprite _resizeBack;

        [SerializeField]
        private int _smallSizeBack;

        [SerializeField]
        private int _normalSizeBack;

        [SerializeField]
        private UIPanel _panelWindow;

        private bool _enableLog;

        #region Unity
        private void Awake()
        {
            // Bound once in Awake, so the close handler stays attached across repeated show and
            // hide cycles.
            _closeButton.onClick.Add(new EventDelegate(CloseButtonOnClick));
        }
        #endregion

        #region Interface
        public override void Show()
        {
            // May be null or hold fewer than three ids; the loop below hides the buttons left
            // unused in both cases.
            List<string> purchases = Singleton<ShopViewController>.Instance.GetAllPurchasePowerUp(PowerUp.Type);

            #region Выводить строку монет только в сцене игры
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("Game"))
            {
                NGUITools.SetActive(_coinsLabel.transform.parent.parent.gameObject, true);
                // The "### ##0" format puts a space before the last three digits, so 12345 shows
                // as "12 345".
                _coinsLabel.text = PermanentSingleton<ProfileController>.GetInstance().Current.Currency.GetCurrency("goldCoins").Value.ToString("### ##0");
            }
            else
            {
                NGUITools.SetActive(_coinsLabel.transform.parent.parent.gameObject, false);
            }
            #endregion

            // Exactly three buttons are processed. With two ids, buttons 0 and 1 are shown and
            // bound and button 2 is hidden, and any ids past the third are ignored.
            for (int i = 0; i < 3; i++)
            {
                if (purchases != null && i < purchases.Count)
                {
                    NGUITools.SetActive(_buyButtons[i].gameObject, true);
                    _buyButtons[i].Init(purchases[i], BuyButtonOnClick);
                }
                else
                {
                    NGUITools.SetActive(_buyButtons[i].gameObject, false);
                }
            }
            // Rebuilt on every Show, so a PowerUp changed between shows brings in its own tutorial
            // prefab.
            UpdateTutorial();
            base.Show();

            NGUITools.SetActive(gameObject, true);
            // The source is "Game" only when the navigation manager's scene is exactly "(xHD)
            // Game", and "Map" otherwise; this is a stricter test than the Contains check on the
            // coin row.
            PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogStoreOpened("PowerUp", PermanentSingleton<NavigationManager>.Instance.CurrentScene == "(xHD) Game" ? "Game" : "Map", "soft");
        }

        public override void BeforeShow()
        {
            NGUITools.SetActive(gameObject, true);
        }

        public override void AfterHide()
        {
            base.AfterHide();
            // Deactivates the object after the base hide logic, the reverse of BeforeShow.
            NGUITools.SetActive(gameObject, false);
        }
        #endregion
        #region Events
        private void CloseButtonOnClick()
        {
            Hide();
        }

        #endregion

        private void UpdateTutorial()
        {
            // Loaded from Resources on every call; the cast below needs the asset to be a
            // GameObject.
            var tutorial = Resources.Load(PowerUp.PathLoadTutorial);
            if (_curTutorial != null)
            {
                // Removing the previous instance first keeps only one tutorial under the anchor
                // once the destroy takes effect.
                Destroy(_curTutorial);
            }
            _curTutorial = (GameObject)Instantiate(tutorial, _anchorTutorial);
            // Resets scale and position so the prefab sits at the anchor origin whatever transform
            // it was saved with.
            _curTutorial.transform.localScale = Vector3.one;
            _curTutorial.transform.localPosition = Vector3.zero;
            NGUITools.SetActive(_curTutorial, true);
            // Tells NGUI about the new parent so the instance's widgets pick up their panel.
            NGUITools.MarkParentAsChanged(_curTutorial);
        }

        private void BuyButtonOnClick(IGamePurchase purchase,PowerUpReward reward)
        {
            // A purchase whose reward is not a PowerUpReward reaches here with a null reward and
            // raises nothing.
            if (BuyButtonClicked != null && reward != null)
            {
                BuyButtonClicked(purchase, reward);
            }
        }
    }
}
