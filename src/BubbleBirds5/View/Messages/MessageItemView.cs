/*
 * A single row in the messages list. Outside code sets the text, the sender's avatar, the button
 * label and the request the row stands for. A button press is reported through ClaimButtonClick.
 * The button is wired and enabled in Awake. The first press that has a subscriber disables it, so
 * later presses on that row raise nothing more.
 */
using System;
using UnityEngine;
using CalveVel.Profile.Requests;
using CalveVel.Users;

namespace BubbleBirds5.View.Messages
{
    /// <summary>
    /// Common message item view
    /// </summary>
    public class MessageItemView : MonoBehaviour
    {
        #region ClaimButtonClick

        /// <summary>
        /// Backing delegate for ClaimButtonClick; ButtonClick always passes false as the bool
        /// argument.
        /// </summary>
        private Action<MessageItemView, bool> _claimButtonClick;

        /// <summary>
        /// Claim button clicked event
        /// </summary>
        public event Action<MessageItemView, bool> ClaimButtonClick
        {
            add { _claimButtonClick += value; }
            remove { _claimButtonClick -= value; }
        }

        #endregion

        #region Required fields

        [SerializeField]
        private UILabel _textLabel;

        [SerializeField]
        private BubbleBirds5.View.Facebook.AvatarControl _avatarControl;

        [SerializeField]
        private UIButton _claimButton;

        [SerializeField]
        private UILabel _buttonLabel;

        #endregion

        #region Properties

        private string _requestType;

        public string RequestType
        {
            get { return _requestType; }
            set { _requestType = value; }
        }

        public string Message
        {
            get { return _textLabel.text; }
            set { _textLabel.text = value; }
        }

        public string ButtonLabel
        {
            get { return _buttonLabel.text; }
            set { _buttonLabel.text = value; }
        }

        public IRequest Request { get; set; }

        private void Awake()
        {
            // Routes NGUI's click to ButtonClick; each prefab copy that MessagesView creates runs
            // its own Awake, so every row gets its own handler.
            _claimButton.onClick.Add(new EventDelegate(ButtonClick));
            _claimButton.isEnabled = true;
        }

        #endregion

        #region Methods

        private void ButtonClick()
        { 
            // With no subscriber the press is ignored and the button stays enabled; otherwise the
            // button is disabled before the event is raised.
            if (_claimButtonClick != null)
            {
                _claimButton.isEnabled = false;
                _claimButtonClick(this, false);   
            }    
        }

        public void SetUserId(string userId)
        {
            // Builds a Facebook user from the ID, an empty string, zero and Male, only to give the
            // avatar control an ID to show; false is passed on unchanged.
            _avatarControl.SetUser(User.Create(UserType.Facebook, userId, new UserInfo(userId, string.Empty, 0, GenderType.Male)), false);
        }

        #endregion
    }
}
