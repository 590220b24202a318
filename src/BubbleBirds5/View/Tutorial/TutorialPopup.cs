/*
 * Popup that shows a tutorial strip's text and an illustration prefab under an anchor. Assigning
 * TutorialStrip sets the label, maps the strip ID to an index into _tutorialAtlases, and
 * instantiates "Tutorial/<name>" from Resources. AfterShow logs the index, strip ID and current
 * level number to analytics. BeforeHide raises OkButtonClicked, Hide destroys the instantiated
 * prefab, and AfterHide deactivates the popup. The OK and close buttons both simply hide it.
 */
using UnityEngine;
using System;
using BubbleBirds5.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.View.Popups;
using CalveVel.Tutorial;
using Controller;
using BubbleBirds5.Queue;
using CalveVel.Helpers;
using CalveVel.Profile;

namespace BubbleBirds5.View.Tutorial
{
    public class TutorialPopup : PopupAnimated
    {
        #region Inspector Variables
        [SerializeField]
        UIButton _okButton;
        [SerializeField]
        UIButton _closeButton;
        /// <summary>
        /// Prefab names under Resources/Tutorial, indexed by the switch in SetAtlas.
        /// </summary>
        [SerializeField]
        string[] _tutorialAtlases;
        [SerializeField]
        UILabel _textLabel;
        [SerializeField]
        Transform _tutorialAnchor;
        #endregion
        #region Private Variables
        /// <summary>
        /// Index chosen by SetAtlas and also sent to analytics. It keeps its previous value, which
        /// is 0 at first, when the ID matches no case.
        /// </summary>
        int _tutorialIndex;
        /// <summary>
        /// The illustration instance created by LoadTutorial and destroyed in Hide.
        /// </summary>
        GameObject objTutorial;
        ITutorialStrip _tutorialStrip;
        #endregion Variables

        #region Events
        public event Action OkButtonClicked;
        #endregion

        #region Getter / Setter
        /// <summary>
        /// The setter needs a non-null strip, because it reads Text and ID straight away. Assigning
        /// it updates the label and loads the prefab at once.
        /// </summary>
        public ITutorialStrip TutorialStrip
        {
            get
            {
                return _tutorialStrip;
            }
            set
            {
                _tutorialStrip = value;
                _textLabel.text = _tutorialStrip.Text;
                SetAtlas();
            }
        }

        #endregion

        #region Private Methods
        void SetAtlas()
        {
            // With an empty array, the label is still set but the index is unchanged and no prefab
            // is loaded.
            if( _tutorialAtlases.Length > 0 )
            {
                string nameAtlas = string.Empty;
                // Matching is exact and case-sensitive, so "powerUp bomb" and "powerup rainbow"
                // must arrive spelled as written. Example: "level boss" gives index 7, so
                // _tutorialAtlases[7] is loaded.
                switch (_tutorialStrip.ID)
                {
                    case "level match":
                            _tutorialIndex = 0;
                            break;

                    case "level birdcage":
                            _tutorialIndex = 1;
                            break;

                    case "level animals":
                            _tutorialIndex = 2;
                            break;

                    case "powerup rainbow":
                            _tutorialIndex = 3;
                            break;

                    case "level nest":
                            _tutorialIndex = 4;
                            break;

                    case "object electric bird":
                            _tutorialIndex = 5;
                            break;

                    case "powerUp bomb":
                            _tutorialIndex = 6;
                            break;

                    case "level boss":
                            _tutorialIndex = 7;
                            break;

                    case "powerUp fire":
                            _tutorialIndex = 8;
                            break;

                    case "object metal bird":
                            _tutorialIndex = 9;
                            break;

                    case "object frozen bird":
                            _tutorialIndex = 10;
                            break;

                    case "object zombie bird":
                            _tutorialIndex = 11;
                            break;

                    case "object zombie + animals":
                            _tutorialIndex = 12;
                            break;

                    case "object tornado":
                            _tutorialIndex = 13;
                            break;

                    case "object medic bird":
                            _tutorialIndex = 14;
                            break;

                    case "objectclouds":
                            _tutorialIndex = 15;
                            break;

                    case "SpikeTutorial":
                            _tutorialIndex = 16;
                            break;

                    case "ChainTutorial":
                            _tutorialIndex = 17;
                            break;
                    case "Sarcophag":
                            _tutorialIndex = 18;
                            break;

                    default:
                            break;
                }
                // The array must cover the chosen index. For example, "Sarcophag" needs at least
                // 19 entries.
                nameAtlas = _tutorialAtlases[_tutorialIndex];
                LoadTutorial(nameAtlas);
            }
        }

        /// <summary>
        /// The popup object is activated before the base show runs.
        /// </summary>
        public override void BeforeShow()
        {
            NGUITools.SetActive(gameObject, true);
            base.BeforeShow();
        }
        public override void  AfterShow()
        {
            base.AfterShow();
            // Needs TutorialStrip assigned and a current level available from LevelController.
            PermanentSingleton<AnalyticsController>.Instance.LogTutorial( _tutorialIndex, _tutorialStrip.ID, PermanentSingleton<LevelController>.Instance.CurrentLevel.LevelNumber );
        }

        public override void Hide()
        {
            // The prefab instance is destroyed before the base hide.
            if( objTutorial != null )
                Destroy( objTutorial );
            base.Hide();
        }
        public override void BeforeHide()
        {
            // Both buttons end in Hide, so subscribers cannot tell which button was tapped.
            if( OkButtonClicked != null )
                OkButtonClicked();
            base.BeforeHide();
        }
        public override void AfterHide()
        {
            base.AfterHide();
            // The popup is deactivated only after the base hide has finished.
            NGUITools.SetActive(gameObject, false);
        }

        void Awake()
        {
            // The delegates are added once per instance and never removed, so Awake must not be
            // called again.
            _okButton.onClick.Add( new EventDelegate( OnOkButtonClicked ) );
            _closeButton.onClick.Add( new EventDelegate( OnOkButtonClicked ) );
        }

        void OnOkButtonClicked()
        {
            Hide();
        }

        void LoadTutorial( string namePrefab )
        {
            // The path is "Tutorial/" plus the atlas name, which must match a prefab in a
            // Resources folder.
            UnityEngine.Object objLoad = Resources.Load( "Tutorial/" + namePrefab );
            // Parenting under _tutorialAnchor, then resetting scale and local position, places the
            // prefab exactly on the anchor.
            objTutorial = Instantiate(objLoad, _tutorialAnchor) as GameObject;
            objTutorial.transform.localScale = Vector3.one;
            objTutorial.transform.localPosition = Vector3.zero;
            NGUITools.SetActive( objTutorial, true);
            // Lets the NGUI widgets in the instance pick up their new parent panel.
            NGUITools.MarkParentAsChanged(objTutorial);
        }
        #endregion
    }
}
