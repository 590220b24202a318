/*
 * Handles the planet screen's side effects. The banner ad is hidden on Awake and shown again on
 * exit. ExitToMap stores the chosen planet in the profile and navigates back behind a loading
 * screen. LoadContent requests a content pack for a planet element. PackLoaded either unlocks that
 * element's animation or shows an error dialog, and pressing OK in the dialog retries the same
 * load, so a failing load can repeat until the user declines.
 */
using System.Collections.Generic;
using Assets.Scripts.CalveVel.Download;
using BubbleBirds5.Controller;
using BubbleBirds5.MetaGame.Controller;
using BubbleBirds5.Model.Profile;
using BubbleBirds5.View.Helpers;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Download;
using CalveVel.Download.Model;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Space
{
    /// <summary>
    /// Логика экрана планеты
    /// </summary>
    public class SpacePlanetController : MonoBehaviour
    {
        [Header("Саму планету создаем сами")]
        [SerializeField] private Material[] _materialPlanets;

        [SerializeField] private List<SpacePlanetElement> _planetElements = new List<SpacePlanetElement>();
        private int _centerPlanetId;

        private SpacePlanetElement.PlanetState[] _planetStates;

        private bool _isFadeOut;

        private const bool _enableLog = false;

        private float _speedCenterPlanet = -1;


        /// <summary>
        /// Only a real change of value hides a visible loading screen; setting the same value again
        /// does nothing.
        /// </summary>
        private bool IsFadeOut
        {
            set
            {
                if (_isFadeOut != value)
                {
                    _isFadeOut = value;
                    if (LoadingController.Instance.View.Showed)
                    {
                        LoadingController.Instance.Hide(nameof(SpacePlanetController), nameof(IsFadeOut));
                    }
                }
            }
        }

        #region MONOBEHAVIOUR

        private void Awake()
        {
            FirstInitializePlanets();
        }

        private void Start()
        {
        }

        private void OnEnable()
        {
            // Subscribing on enable is paired with unsubscribing on disable, so the handler is not
            // kept while the object is disabled.
            LoadingController.Instance.HideFinished += LoadingControllerOnHideFinished;
        }

        private void OnDisable()
        {
            // Instance is checked for null before unsubscribing here, though OnEnable does not
            // check it.
            if (LoadingController.Instance != null)
            {
                LoadingController.Instance.HideFinished -= LoadingControllerOnHideFinished;
            }
        }

        #endregion

        #region INITIALIZE PLANETS

        private void FirstInitializePlanets()
        {
            ADController.Instance.HideBanner(true);
        }

        private void PlayTheme(AudioClip clip)
        {
            AudioManager.Instance.PlayMusic(clip);
        }

        private void LoadingControllerOnHideFinished()
        {
        }

        public void ExitToMap(int planetId)
        {
            // The loading screen brackets the navigation below, and Hide uses the same owner and
            // reason names as this Show.
            LoadingController.Instance.Show(nameof(SpacePlanetController), nameof(ExitToMap),true);

            ADController.Instance.ShowBanner(true);
            // In the meta game, the flag is switched off and navigation pops back to the named
            // menu scene; otherwise it goes back one step. Both branches store planetId before
            // navigating.
            if (MetaGameController.Instance.IsMetaGameActive)
            {
                MetaGameController.Instance.IsMetaGameActive = false;
                Profile.CurrentPlanetId = planetId;
                NavigationManager.Instance.BackAndPop("(xHD) Menu");
            }
            else
            {
                Profile.CurrentPlanetId = planetId;
                NavigationManager.Instance.Back(null);
            }
            LoadingController.Instance.Hide(nameof(SpacePlanetController), nameof(ExitToMap));
        }

        private void LoadContent(SpacePlanetElement planet)
        {
            if (planet != null)
            {
                // The planet is passed as the callback argument, so PackLoaded and any retry act
                // on the same element.
                ContentController.Instance.ForseGetContent(1, PackLoaded, planet);
            }
        }

        private void PackLoaded(IContentProcessResult successLoadContent, object arg)
        {
            // On success the element's animation is unlocked, but only when the argument really is
            // a SpacePlanetElement.
            if (successLoadContent.State == ProcessResultState.Ok && arg != null)
            {
                var pl = arg as SpacePlanetElement;
                if (pl != null)
                {
                    pl.AnimationLock = false;
                }
            }
            else
            {
                if (successLoadContent.State == ProcessResultState.NoSpace)
                {
                    // The dialog keeps arg so MsgDialogComplete can retry the same planet. The
                    // no-space and save-error texts are formatted with Description, while the
                    // download text is looked up through localization.
                    MessageBox.Show(
                        string.Format(
                            string.Format(
                                Settings.GameplaySettings.Messages
                                    .MsgUnableUnpackContent,
                                successLoadContent.Description),
                            successLoadContent.Description),
                        MessageBox.ShowType.onTop,
                        MessageBox.MessageBoxIcon.Error,
                        MessageBox.MessageBoxButtons.OkCancel,
                        MsgDialogComplete,
                        arg,
                        MessageBox.ErrorPopupType.UnpackError);
                }
                else if (successLoadContent.State == ProcessResultState.SaveError)
                {
                    MessageBox.Show(
                        string.Format(Settings.GameplaySettings.Messages.MsgUnableSaveFile,
                            successLoadContent.Description),
                        MessageBox.ShowType.onTop,
                        MessageBox.MessageBoxIcon.Error,
                        MessageBox.MessageBoxButtons.OkCancel,
                        MsgDialogComplete,
                        arg,
                        MessageBox.ErrorPopupType.FileSaveError);
                }
                else
                {
                    MessageBox.Show(
                        I2.Loc.ScriptLocalization.Get(Settings.GameplaySettings.Messages
                            .MsgUnableDownloadContent),
                        MessageBox.ShowType.onTop,
                        MessageBox.MessageBoxIcon.Error,
                        MessageBox.MessageBoxButtons.OkCancel,
                        MsgDialogComplete,
                        arg,
                        MessageBox.ErrorPopupType.ContentDownloadError);
                }
            }
        }

        private void MsgDialogComplete(MessageBox.DialogResult dialogResult, object arg)
        {
            // Only OK retries; any other result leaves the planet locked. An arg that is not a
            // SpacePlanetElement becomes null, and LoadContent then ignores it.
            if (dialogResult == MessageBox.DialogResult.Ok)
            {
                SpacePlanetElement pl = null;
                if (arg != null)
                {
                    pl = arg as SpacePlanetElement;
                }

                LoadContent(pl);
            }
        }
        #endregion INITIALIZE PLANETS
    }

    /// <summary>
    /// Plain data for one planet; NamePlanet looks up the localized text for keyLocalizeName on
    /// every read.
    /// </summary>
    public class PlanetData
    {
        public int planetId;
        public SpacePlanetElement.PlanetState state;
        public Material matPlanet;
        public string keyLocalizeName;

        public string NamePlanet => I2.Loc.ScriptLocalization.Get(keyLocalizeName);
    }
}
