/*
 * Decides whether the tutorial popup should appear for a level, and shows it. SetCurrentLevel
 * stores the level, parses the player's tutorial setting into TutorialShowType and consults the
 * profile's tutorial record. If a strip qualifies, it shows the first strip of the level's
 * tutorial unless the meta game is active; otherwise it raises ClosePopUp. Pressing OK records the
 * shown strip in the profile and also raises ClosePopUp. WillShown repeats the same decision
 * without showing anything.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Model.Level;
using BubbleBirds5.Model.Profile;
using BubbleBirds5.Model.Tutorial;
using BubbleBirds5.MetaGame.Controller;
using BubbleBirds5.View.Tutorial;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using CalveVel.Tutorial;

namespace BubbleBirds5.Controller
{
    public class TutorialController : Singleton<TutorialController>
    {
        /// <summary>
        /// Raised for a non-null level when no popup is shown, and after each OK click is handled.
        /// </summary>
        public event Action ClosePopUp;

        [SerializeField]
        private TutorialPopup _tutorialPopup;

        /// <summary>
        /// Level stored by SetCurrentLevel and returned by GetCurrentLevel.
        /// </summary>
        private Level _current;
        private Level _currentLevel;

        /// <summary>
        /// Попап с туториалом.
        /// </summary>
        public TutorialPopup Popup
        {
            get { return _tutorialPopup; }
            // The OK handler moves from the old popup to the new one, so clicks are counted only
            // from the assigned popup.
            set
            {
                RemoveTutorialHandlers();
                _tutorialPopup = value;
                SetTutorialHandlers();
            }
        }


        /// <summary>
        /// Уровень который сейчас проходится.
        /// </summary>
        public Level GetCurrentLevel()
        {
            return _current;
        }

        /// <summary>
        /// Установка уровня который сейчас проходится.
        /// </summary>
        public bool SetCurrentLevel(Level value)
        {
            // Stored even when null. A null level returns false and raises nothing.
            _current = value;

            bool retVal = false;

            if (_current != null)
            {
                ITutorialStrip tutorialStrip = null;

                Profile profile = ProfileController.Instance.Current;

                BubbleBirds5.Model.Tutorial.Tutorial currentTutorial = TutorialManager<BubbleBirds5.Model.Tutorial.Tutorial>.Instance.Current;
                // Throws if the stored setting is not a string, or if it is not the name of a
                // TutorialShowType value.
                TutorialShowType type =
                    (TutorialShowType)
                        Enum.Parse(typeof (TutorialShowType), (string) profile.Settings.GetPlayerSettings("tutorial"));
                TutorialComponent component = profile.Tutorial;

                var needShow = NeedShowTutorial(_current, currentTutorial, type, component, out tutorialStrip);

                // Requires both an assigned popup and a qualifying strip.
                retVal = Popup != null && needShow;

                // During the meta game the popup is suppressed and ClosePopUp fires instead, yet
                // true is still returned.
                if (retVal == true && !MetaGameController.Instance.IsMetaGameActive)
                {                    
                    Popup.TutorialStrip = tutorialStrip;
                    Popup.Show();
                }
                else
                {
                    if (ClosePopUp != null)
                    {
                        ClosePopUp();
                    }
                }

            }
            return retVal;
        }


        /// <summary>
        /// Only the level's first strip is considered. None never shows it, Always shows it every
        /// time, and Once shows it until its ID is in the profile's tutorial record. No strips, or
        /// any other enum value, gives false with a null strip.
        /// </summary>
        private bool NeedShowTutorial(Level level, CalveVel.Tutorial.Tutorial tutorial, TutorialShowType type, TutorialComponent component, out ITutorialStrip tutorialStrip)
        {            
            List<ITutorialStrip> strips = new List<ITutorialStrip>(tutorial.GetStrips(level.ID));            

            if (strips.Count > 0)
            {
                switch (type)
                {
                    case TutorialShowType.None: tutorialStrip = null; return false;
                    case TutorialShowType.Always: tutorialStrip = strips[0]; return true;
                    case TutorialShowType.Once:
                        {
                            if (component.Contains(strips[0].ID))
                            {
                                tutorialStrip = null;
                                return false;
                            }
                            else
                            {
                                tutorialStrip = strips[0];
                                return true;
                            }
                        }
                }
            }
            else
            {
                tutorialStrip = null;
                return false;
            }
            tutorialStrip = null;
            return false;
        }

        /// <summary>
        /// Будет ли показан туториал для уровня.
        /// </summary>
        /// <param name="level">уровень.</param>
        public bool WillShown(Level level)
        {
            var currentT = TutorialManager<BubbleBirds5.Model.Tutorial.Tutorial>.Instance.Current;
            var component = ProfileController.Instance.Current.Tutorial;
            TutorialShowType type =
                (TutorialShowType)
                    Enum.Parse(typeof (TutorialShowType),
                        (string) ProfileController.Instance.Current.Settings.GetPlayerSettings("tutorial"));

            List<ITutorialStrip> strips = new List<ITutorialStrip>(currentT.GetStrips(level.ID));
            if (strips.Count > 0)
            {
                switch (type)
                {
                    case TutorialShowType.None: return false;
                    case TutorialShowType.Always: return true;
                    case TutorialShowType.Once:
                        {
                            if (component.Contains(strips[0].ID))
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }
                        }
                }
            }
            return false;
        }

        private void SetTutorialHandlers()
        {
            if (Popup != null)
            {
                Popup.OkButtonClicked += PopupOnOkButtonClicked;
            }
        }

        private void PopupOnOkButtonClicked()
        {
            // Recording the strip is what makes the Once mode skip it next time. It is skipped
            // when no ProfileController instance exists.
            if (ProfileController.Instance != null)
            {
                ProfileController.Instance.Current.Tutorial.AddStrip(Popup.TutorialStrip);
            }

            if (ClosePopUp != null)
            {
                // Raised even when the profile could not be updated.
                ClosePopUp();
            }
        }

        private void RemoveTutorialHandlers()
        {
            if (Popup != null)
            {
                Popup.OkButtonClicked -= PopupOnOkButtonClicked;
            }
        }


        public override void Init()
        {
            base.Init();

            // Attaches the OK handler for a popup assigned in the inspector, since the property
            // setter did not run for it.
            SetTutorialHandlers();
        }

        public override void Dispose()
        {
            RemoveTutorialHandlers();
            base.Dispose();
        }
    }
}
