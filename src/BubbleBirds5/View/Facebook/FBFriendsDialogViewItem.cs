/*
 * One selectable friend row: it shows a user's name and avatar and holds a checkbox. Clicking the
 * row flips the toggle, and the toggle's change handler copies the new value into Selected, plays
 * a tap sound and raises SelectedChanged. When code sets Selected, it updates _selected before the
 * toggle, so the resulting change callback finds them equal and returns without a sound or an
 * event.
 */
using System;
using BubbleBirds5.Controller;
using CalveVel.Users;
using CalveVel.Users.Facebook;
using UnityEngine;

namespace BubbleBirds5.View.Facebook
{
    public class FBFriendsDialogViewItem : MonoBehaviour
    {
        #region Serialize fields

        [SerializeField]
        private UIToggle _selectedToggle;

        [SerializeField]
        private UILabel _nameLabel;

        [SerializeField]
        private AvatarControl _avatarControl;
        
        #endregion

        #region Fields

        private FBUserInfo _user;
        private bool _selected;

        #endregion

        #region Events

        /// <summary>
        /// Raised with this item and its new state, only for changes that come from the toggle or a
        /// row click.
        /// </summary>
        public event Action<FBFriendsDialogViewItem, bool> SelectedChanged;

        #endregion

        #region Properties

        public FBUserInfo User
        {
            get { return _user; }
            // A null user leaves the name and avatar as they were. Otherwise the picture loads at
            // the texture's Size when that is nonzero and at no given size when it is zero; a
            // silhouette picture clears the texture instead.
            set
            {
                _user = value;

                if (_user != null)
                {
                    _avatarControl.Active = true;
                    _nameLabel.text = _user.Name;

                    if (!User.Picture.IsSilhouette)
                    {
                        if (_avatarControl.WebTexture.Size != Vector2.zero)
                        {
                            _avatarControl.WebTexture.LoadImage(_user.Picture.URL, true, _avatarControl.WebTexture.Size, null, null);
                        }
                        else
                        {
                            _avatarControl.WebTexture.LoadImage(_user.Picture.URL, true, null, null);
                        }
                    }
                    else
                    {
                        _avatarControl.WebTexture.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Shows the user the same way as the User setter but does not activate the avatar. A null
        /// argument changes nothing, and a user that is not an FBUserInfo sets _user to null and
        /// leaves the display unchanged.
        /// </summary>
        private void UpdateUserCallback(UserInfo userInfo, object o)
        {
            if (userInfo == null)
            {
                return;
            }

            _user = userInfo as FBUserInfo;

            if (_user != null)
            {
                _nameLabel.text = _user.Name;

                if (!User.Picture.IsSilhouette)
                {
                    if (_avatarControl.WebTexture.Size != Vector2.zero)
                    {
                        _avatarControl.WebTexture.LoadImage(_user.Picture.URL, true, _avatarControl.WebTexture.Size, null, null);
                    }
                    else
                    {
                        _avatarControl.WebTexture.LoadImage(_user.Picture.URL, true, null, null);
                    }
                }
                else
                {
                    _avatarControl.WebTexture.Clear();
                }
            }
        }

        public bool Selected
        {
            get { return _selected; }
            // Writes _selected first so the toggle callback that follows sees no difference.
            set
            {
                _selected = value;
                _selectedToggle.value = _selected;
            }
        }

        public Vector2 IconSize
        {
            get { return _avatarControl.WebTexture.Size; }
        }
        #endregion

        #region MonoBehaviour methods

        private void Awake()
        {
            _selectedToggle.onChange.Add(new EventDelegate(SelectedOnChange));
            UIEventListener.Get(gameObject).onClick += ItemOnClick;
        }
        #endregion
        
        /// <summary>
        /// Flips the toggle, so a row click takes the same path as tapping the checkbox.
        /// </summary>
        private void ItemOnClick(GameObject go)
        {
            _selectedToggle.value = !_selectedToggle.value;
        }

        private void SelectedOnChange()
        {
            // Skips changes that Selected itself caused.
            if (_selected == _selectedToggle.value)
            {
                return;
            }
            Selected = _selectedToggle.value;

            AudioManager.Instance.PlayEffect(AudioManager.ClipType.TapButton);

            if (SelectedChanged != null)
            {
                SelectedChanged(this, Selected);
            }
        }
    }
}
