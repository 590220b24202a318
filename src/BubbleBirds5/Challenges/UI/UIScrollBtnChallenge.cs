/*
 * Fills one row of the challenges list and handles its reward and share buttons. Init sets whether
 * the row shows an active or a finished challenge and must come before SetData. SetData takes the
 * matching condition, fills title, description, icon, progress, level frame and rewards, and picks
 * a state. SetStateActive turns that state into button visibility, and UpdateUIElement then
 * derives colors and positions from whether the get-reward button is visible. Sharing runs as a
 * chain of callbacks: network check, Facebook login if needed, a share event, then
 * OnShareComplete.
 */
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Game;
using BubbleBirds5.Controller.Map;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Profile;
using BubbleBirds5.Settings;
using BubbleBirds5.View.Helpers;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Singleton;
using CalveVel.Users;

namespace BubbleBirds5.Challenges.UI
{
    public class UIScrollBtnChallenge : BaseButtonScroll<Challenge>
    {
        [SerializeField]
        private UILabel lbTitle;
        [SerializeField]
        private UILabel lbDescription;

        [SerializeField]
        private UILabel lbProgress;
        [SerializeField]
        private Color clProgressInProgress;
        [SerializeField]
        private Color clProgressGetReward;
        [SerializeField]
        private UIProgressBar progressBar;

        [SerializeField]
        private UIButton btnGetReward;
        [SerializeField]
        private UIButton btnShareReward;
        [SerializeField]
        private BoxCollider colliderBtnShare;

        [SerializeField]
        private UITexture iconChallenge;
        [SerializeField]
        private UISprite iconPlace;

        [SerializeField]
        private UISprite backSprItem;
        [SerializeField]
        private Color clBackInProgress;
        [SerializeField]
        private Color clBackGetReward;

        [SerializeField]
        private UIScrollReward scrollRewards;

        [SerializeField]
        private Transform anchorPositionState;
        [SerializeField]
        private Vector3 positionStateInProgress;
        [SerializeField]
        private Vector3 positionStateGetReward;

        /// <summary>
        /// State picked by the last SetData that found a condition.
        /// </summary>
        StateBtn curState;

        private Challenge _Challenge;
        private BaseChallengeCondition _Condition;
        private ProgressCondition curProgress;        

        /// <summary>
        /// Stays true until Init says otherwise. It decides which condition SetData shows and
        /// whether the reward and share actions apply.
        /// </summary>
        private bool _isActiveChallenges = true;
        private bool needShowProgress = true;
        private bool needShowLevelIndicator = true;

        private void Awake()
        {
            // Clearing first leaves exactly one handler per button, dropping any handler set in
            // the inspector and never adding a second one.
            btnGetReward.onClick.Clear();
            btnGetReward.onClick.Add(new EventDelegate(OnGetReward));

            btnShareReward.onClick.Clear();
            btnShareReward.onClick.Add(new EventDelegate(OnDoShare));
        }

        #region Property        
        /// <summary>
        /// Getters read the GameObject directly, while setters skip a missing reference. Visibility
        /// is changed through NGUITools.SetActive.
        /// </summary>
        private bool ActiveProgress
        {
            get
            {
                return progressBar.gameObject.activeSelf;
            }
            set
            {
                if (progressBar != null)
                    NGUITools.SetActive(progressBar.gameObject, value);
            }
        }

        private bool ActiveGetReward
        {
            get
            {
                return btnGetReward.gameObject.activeSelf;
            }
            set
            {
                if (btnGetReward != null)
                    NGUITools.SetActive(btnGetReward.gameObject, value);
            }
        }

        private bool ActiveShare
        {
            get
            {
                return btnShareReward.gameObject.activeSelf;
            }
            set
            {
                if (btnShareReward != null)
                    NGUITools.SetActive(btnShareReward.gameObject, value);
            }
        }

        /// <summary>
        /// Always true, so completed rows always show the share button.
        /// </summary>
        private bool CanActiveShare
        {
            get
            {
                return true;
            }
        }

        private bool ActiveIconPlace
        {
            get
            {
                return iconPlace.gameObject.activeSelf;
            }
            set
            {
                if (iconPlace != null)
                    NGUITools.SetActive(iconPlace.gameObject, value);
            }
        }
        #endregion

        public void Init(bool activeChallenges)
        {
            _isActiveChallenges = activeChallenges;
        }

        public override void SetData(Challenge challenge)
        {
            _Challenge = challenge;
            // Finished rows show the completed condition; active rows show the active one.
            _Condition = !_isActiveChallenges ? challenge.CompletedCondition : challenge.ActiveCondition;

            // With no condition, both buttons are hidden and the method returns. Labels, icon and
            // rewards keep whatever the row showed before.
            if (_Condition == null)
            {
                Debug.LogError("Condition is null");
                SetStateActive(StateBtn.none);
                return;
            }

            lbTitle.text = challenge.Title;
            lbDescription.text = challenge.Description(_isActiveChallenges);

            // Requests the icon only when none is set or its name differs, so rebinding the same
            // challenge does not fetch it again. The texture is assigned when the callback
            // arrives.
            if (iconChallenge.mainTexture == null || iconChallenge.mainTexture.name != challenge.NameIcon)
            {
                ChallengesController.GetIconForChallenge(challenge.NameIcon, (tx ,data) =>
                    {
                        iconChallenge.mainTexture = tx;
                    });
            }

            curProgress = _Condition.ProgressCondition;
            // Shown as current over maximum, e.g. 3 / 10.
            lbProgress.text = curProgress.curValue + " / " + curProgress.maxValue;
            progressBar.value = curProgress.percentCompleted;            

            iconPlace.spriteName = GetNameIconPlace(_Condition.Level);

            // Rebuilds the reward cells for this condition.
            scrollRewards.Init(_Condition);

            int numberLevels = challenge.NumberLevels;

            // Active and complete gives getReward, active and incomplete gives inProgress, and any
            // finished row gives completed.
            if (_isActiveChallenges)
            {
                if (_Condition.IsCompleteCondition)
                {
                    curState = StateBtn.getReward;
                }
                else
                {
                    curState = StateBtn.inProgress;
                }
            }
            else
            {
                curState = StateBtn.completed;
            }
            SetStateActive(curState);
        }

        #region StateLogic
        private void SetStateActive(StateBtn val)
        {
            // Both buttons are hidden first so only the one the state enables stays visible. The
            // none and inProgress states leave both hidden.
            ActiveGetReward = false;
            ActiveShare = false;

            switch (val)
            {
                case StateBtn.inProgress:                    
                    break;
                case StateBtn.getReward:
                    ActiveGetReward = true;
                    break;
                case StateBtn.completed:                    
                    ActiveShare = CanActiveShare;
                    break;
                default:
                    break;
            }

            UpdateUIElement();
        }        

        /// <summary>
        /// Keys off the get-reward button's visibility rather than the state. Completed and
        /// in-progress rows therefore share the in-progress background, label color and anchor
        /// position.
        /// </summary>
        private void UpdateUIElement()
        {
            backSprItem.color = ActiveGetReward ? clBackGetReward : clBackInProgress;
            lbProgress.color = ActiveGetReward ? clProgressGetReward : clProgressInProgress;
            anchorPositionState.localPosition = ActiveGetReward ? positionStateGetReward : positionStateInProgress;
            scrollRewards.SetStateGetReward(ActiveGetReward);
        }
        #endregion

        /// <summary>
        /// A complete condition or a finished row shows the next level's frame. Example: level 1 on
        /// a complete condition becomes 2, giving frame_silver. Levels 3 to 5 give frame_gold, and
        /// any other value gives frame_wood.
        /// </summary>
        private string GetNameIconPlace(int level)
        {
            if (_Condition.IsCompleteCondition || !_isActiveChallenges)
                level += 1;
            switch (level)
            {
                case 0:
                    return "frame_wood";
                case 1:
                    return "frame_copper";
                case 2:
                    return "frame_silver";
                case 3:
                    return "frame_gold";
                case 4:
                    return "frame_gold";
                case 5:
                    return "frame_gold";
                default:
                    return "frame_wood";
            }
        }

        #region Buttons Logic
        /// <summary>
        /// Only rows built as active claim rewards.
        /// </summary>
        private void OnGetReward()
        {
            if (_isActiveChallenges)            
                _Challenge.GetReward();            
        }

        /// <summary>
        /// Sharing starts with a network check, whose result arrives in OnCheckInternetCompleted.
        /// </summary>
        private void OnDoShare()
        {               
            XSFNetworkManager.Instance.CheckNetworkState(OnCheckInternetCompleted);
        }

        private void OnCheckInternetCompleted(bool isNetworkAwailable, object dataObj)
        {                  
            // Without a network, an error box is shown with no callback, so the flow stops there.
            if (!isNetworkAwailable)
            {
                MessageBox.Show
                    (
                    GameplaySettings.Messages.PleaseConnectToInternet,
                    MessageBox.ShowType.onTop,
                    MessageBox.MessageBoxIcon.Error,
                    MessageBox.MessageBoxButtons.Ok,
                    null,
                    null,
                    MessageBox.ErrorPopupType.NoInternet
                    );
            } 
            else
            {
                // A non-Facebook user is sent to connect first. A Facebook user shares only from a
                // finished row, so active rows do nothing here.
                if (ProfileController.Instance.Current.User.Type != UserType.Facebook)
                {
                    ProfileController.Instance.ConnectFB(ConnectFBCallback, "Challenges.Share");
                }
                else if(!_isActiveChallenges)
                {
                    OnCanSendingToFB();
                }
            }
        }

        /// <summary>
        /// A successful Facebook connect does not send the share. Instead, the challenges popup is
        /// reopened on the completed tab in the map or game view, or both, so the user can press
        /// share again. A null profile or a non-Facebook user does nothing.
        /// </summary>
        private void ConnectFBCallback(Profile profile)
        {
            if (profile != null && profile.User.Type == UserType.Facebook)
            {  
                if (MapViewController.Exist)
                {                    
                    ChallengesView challengesView = MapViewController.Instance.ChallengesView;
                    ChallengesPopupParams popupParams = new ChallengesPopupParams();
                    popupParams.needOpenTab = ChallengesPopupParams.OpenTab.completed;
                    popupParams.location = "Map.Challenges.Share.Reopen";
                    challengesView.Show(popupParams);
                }
                if (GameViewController.Exist && GameViewController.Instance.View.GameTopView.PauseButtonEnabled)
                {
                    ChallengesView challengesView = GameViewController.Instance.ChallengesView;
                    ChallengesPopupParams popupParams = new ChallengesPopupParams();
                    popupParams.needOpenTab = ChallengesPopupParams.OpenTab.completed;
                    popupParams.location = "Game.Challenges.Share.Reopen";
                    challengesView.Show(popupParams);
                }            
            }
        }

        private void OnCanSendingToFB()
        {
            // Blocks further taps on share until OnShareComplete re-enables the collider.
            SetActiveBtnShare(false);
            GE_Common.Share share = new GE_Common.Share();
            // The share ID joins the challenge ID and level, e.g. an ID of jump at level 2 gives
            // jump2. The picture uses the next level, matching the frame offset in
            // GetNameIconPlace.
            share.IdShare = _Challenge.ID + _Condition.Level;
            share.IdPicture = _Challenge.GetNameImageShare(_Condition.Level + 1);
            share.Title = string.Format(GameplaySettings.Share.ChallengesShortFb, _Challenge.Title);
            share.Description = string.Format(GameplaySettings.Share.ChallengesFullFb, _Challenge.Title);
            share.onShare = OnShareComplete;

            GEvents.Report(share);                
        }

        private void BackMsgNoInternet(MessageBox.DialogResult resault, object obj)
        {
            if (MapViewController.Exist)            
                MapViewController.Instance.ChallengesView.Show();
            
            if (GameViewController.Exist && GameViewController.Instance.View.GameTopView.PauseButtonEnabled)            
                GameViewController.Instance.ChallengesView.Show();            
        }
        #endregion       

        /// <summary>
        /// Toggles only the collider, so the button stays visible but ignores taps. A missing
        /// collider leaves it unchanged.
        /// </summary>
        private void SetActiveBtnShare(bool val)
        {
            if (val)
            {
                if (colliderBtnShare != null)
                    colliderBtnShare.enabled = true;
            }
            else
            {
                if (colliderBtnShare != null)
                    colliderBtnShare.enabled = false;
            }
        }

        private void OnShareComplete(bool isSuccess, string key)
        {
            // Re-enabled whatever the result, so a failed share can be tried again.
            SetActiveBtnShare(true);

            if (isSuccess)
            {
                global::Controller.AnalyticsController.Instance.LogFacebookSharing("challenge_window");

                // The key is written and saved only the first time; an existing nonzero value is
                // left untouched.
                if (ObscuredPrefs.GetInt(key, 0) == 0)
                {
                    ObscuredPrefs.SetInt(key, 1);
                    ObscuredPrefs.Save();
                }

                // Reapplies the completed state, which shows the share button again.
                SetStateActive(StateBtn.completed);
            }
        }

	}
}
