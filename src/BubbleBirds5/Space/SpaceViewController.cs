/*
 * Drives the space map screen: it hooks the SpaceMenuView buttons up to back navigation, the shop
 * and energy refill, and keeps the shown gold coin count in step with the current profile. Init
 * only starts a coroutine, so the button handlers, the profile listener and the key listener are
 * attached after the first end of frame. Dispose detaches them again, and swapping the view
 * through SpaceMenuView moves the button handlers to the new view.
 */
using System.Collections;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Shop;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.View;

namespace BubbleBirds5.Space
{
    public class SpaceViewController : Singleton<SpaceViewController>
    {
        [SerializeField] private SpaceMenuView _spaceMenuView;

        public override void Init()
        {
            base.Init();
            StartCoroutine(WaitingInit());
        }

        /// <summary>
        /// Handlers come off the old view before the swap and go onto the new one, so a view never
        /// holds them twice and a replaced view stops calling this controller.
        /// </summary>
        public SpaceMenuView SpaceMenuView
        {
            get { return _spaceMenuView; }
            set
            {
                RemoveMenuHandlers();
                _spaceMenuView = value;
                SetMenuHandlers();
            }
        }

        public void SetStars(int planetIndex)
        {
        }

        /// <summary>
        /// All cleanup, base.Dispose included, runs only when the profile controller and its
        /// current profile exist; otherwise nothing is released.
        /// </summary>
        public override void Dispose()
        {
            if (PermanentSingleton<ProfileController>.Instance != null &&
                PermanentSingleton<ProfileController>.Instance.Current != null)
            {
                PermanentSingleton<ProfileController>.Instance.Current
                    .RemovePropertyChangeAction(CurrentOnPropertyChanged);
                if (PermanentSingleton<UIEventManager>.Instance != null)
                    PermanentSingleton<UIEventManager>.Instance.RemoveAction(UIEventManager.ActionId.KeyUp,
                        InstanceOnKeyUp);
                RemoveMenuHandlers();

                base.Dispose();
            }
        }

        /// <summary>
        /// Applies the profile once before listening, so the label starts out correct and later
        /// changes arrive through CurrentOnPropertyChanged.
        /// </summary>
        private IEnumerator WaitingInit()
        {
            yield return new WaitForEndOfFrame();
            SetMenuHandlers();

            ApplyProfile(ProfileController.Instance.Current);
            PermanentSingleton<ProfileController>.Instance.Current.AddPropertyChangeAction(CurrentOnPropertyChanged);
            PermanentSingleton<UIEventManager>.Instance.AddAction(UIEventManager.ActionId.KeyUp, InstanceOnKeyUp);
        }

        private void ApplyProfile(BubbleBirds5.Model.Profile.Profile profile)
        {
            _spaceMenuView.MapTopView.Currency = profile.Currency.GetCurrency("goldCoins").Value;

            SetStars(0);
        }

        /// <summary>
        /// Only gold coin changes from the currency component update the label. The unboxing cast
        /// needs value to be a boxed float, and any other boxed type throws InvalidCastException.
        /// </summary>
        private void CurrentOnPropertyChanged(CalveVel.Profile.IProfileComponent component, string propertyName,
            object value)
        {
            if (component is CalveVel.Profile.GameCurrencyComponent &&
                propertyName == "goldCoins")
            {
                _spaceMenuView.MapTopView.Currency = (float)value;
            }
        }

        /// <summary>
        /// Both helpers do nothing while no view is assigned, but they expect MapTopView to be set
        /// on any view that is.
        /// </summary>
        private void SetMenuHandlers()
        {
            if (_spaceMenuView != null)
            {
                _spaceMenuView.BackButtonClicked += SpaceViewOnBackButtonClicked;
                _spaceMenuView.MapTopView.AddCurrencyButtonClicked += SpaceTopViewOnAddCurrencyButtonClicked;
                _spaceMenuView.MapTopView.AddEnergyButtonClicked += SpaceTopViewOnAddEnergyButtonClicked;
            }
        }

        private void RemoveMenuHandlers()
        {
            if (_spaceMenuView != null)
            {
                _spaceMenuView.BackButtonClicked -= SpaceViewOnBackButtonClicked;
                _spaceMenuView.MapTopView.AddCurrencyButtonClicked -= SpaceTopViewOnAddCurrencyButtonClicked;
                _spaceMenuView.MapTopView.AddEnergyButtonClicked -= SpaceTopViewOnAddEnergyButtonClicked;
            }
        }

        #region EventHandlers

        /// <summary>
        /// The loading overlay is shown and hidden under the same pair of names, around the banner
        /// call and the navigation step.
        /// </summary>
        private void SpaceViewOnBackButtonClicked()
        {
            LoadingController.Instance.Show(nameof(SpaceViewController), nameof(SpaceViewOnBackButtonClicked), true);
            ADController.Instance.ShowBanner(true);
            NavigationManager.Instance.Back();
            LoadingController.Instance.Hide(nameof(SpaceViewController), nameof(SpaceViewOnBackButtonClicked));
        }

        /// <summary>
        /// The shop and the energy refill both receive the string "Space".
        /// </summary>
        private void SpaceTopViewOnAddCurrencyButtonClicked()
        {
            Singleton<ShopViewController>
                .Instance
                .Show("Space");
        }

        private void SpaceTopViewOnAddEnergyButtonClicked()
        {
            Singleton<RefillEnergyController>.Instance.RefillEnergy("Space");
        }

        private void InstanceOnKeyUp(KeyCode keyCode)
        {
            if (keyCode == KeyCode.Escape)
            {
            }
        }
    }

        #endregion
}
