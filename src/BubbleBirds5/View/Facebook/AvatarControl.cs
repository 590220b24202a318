/*
 * Shows a player's avatar: a framed portrait loaded from the web, a name label, and optional
 * animation and particle effects. SetUser binds a User, subscribes to its Change event and redraws
 * through UpdateUser, which sets the name and calls SetIcon; SetIcon picks where the portrait
 * comes from by user type. For Facebook users the portrait arrives through LoadUserInfoCallback,
 * which ignores replies for a user no longer shown and can play the particles once. SetUser moves
 * the Change subscription to the new user, and OnDestroy drops it.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using Boomlagoon.JSON;
using BubbleBirds5.Leaderboard;
using I2.Loc;
using UnityEngine;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.UI;
using CalveVel.Users;

namespace BubbleBirds5.View.Facebook
{
	public class AvatarControl : MonoBehaviour
	{
		public int Height
		{
			get
			{
				return this._height;
			}
		}

		public UILabel NameLabel
		{
			get
			{
				return this._nameLabel;
			}
		}

		public bool MyUser
		{
			get
			{
				return this._MyUser;
			}
			set
			{
				this._MyUser = value;
				// The chosen frame sprite sets Height, so Height matches the frame only after
				// MyUser has been assigned.
				this._frameAvatar.spriteName = ((!this._MyUser) ? "frame_map_fb_other" : "frame_map_fb_our");
				this._height = this._frameAvatar.height;
			}
		}

		public bool Active
		{
			get
			{
				return this._active;
			}
			set
			{
				this._active = value;
			}
		}

		public UIWebTexture WebTexture
		{
			get
			{
				return this._iconTexture;
			}
		}

		public User GetUser()
		{
			return this._userData;
		}

		public void SetStateAnimIdle(bool val)
		{
			if (this._anim != null)
			{
				// true plays the idle clip and false the move clip; without an Animation component
				// nothing happens.
				string clip = ((!val) ? ANIM_MOVE : ANIM_IDLE);
				this._anim.Play(clip);
			}
		}

		/// <summary>
		/// animationMode arms the particle burst for the next successful Facebook info load only.
		/// </summary>
		public void SetUser(User newData, bool animationMode = false)
		{
			this._animationEnabled = animationMode;
			// Unsubscribing from the previous user stops its changes from redrawing this avatar.
			if (this._userData != null)
			{
				this._userData.Change -= this.UserDataOnChange;
			}
			this._userData = newData;
			if (this._userData != null)
			{
				this._userData.Change += this.UserDataOnChange;
			}
			this.UpdateUser(this._userData);
		}

		private void UpdateUser(User user)
		{
			if (user != null && this._iconTexture != null)
			{
				// Anonymous users get no portrait, and an empty ShortName falls back to the
				// localized default name.
				this._iconTexture.Visible = !(user.Type == UserType.Anonymus);
				if (this._nameLabel != null)
				{
					this._nameLabel.text = ((!string.IsNullOrEmpty(user.Info.ShortName)) ? user.Info.ShortName : AvatarControl.defaultName);
				}
				this.SetIcon(user);
			}
		}

		private void OnEnable()
		{
			this.SetLayers();
		}

		private void UserDataOnChange(User userData)
		{
			this.UpdateUser(userData);
		}

		private void SetIcon(User user)
		{
			if (this._iconTexture != null)
			{
				// The old portrait is cleared first so the previous user's picture is not left
				// showing; users that are neither Facebook nor Virtual keep an empty texture.
				this._iconTexture.SetTexture(null);
				if (user.Type == UserType.Facebook)
				{
					// The user's ID is used first, with Info.ID as the fallback. The texture size
					// is passed as the requested width and height, and the user itself is the tag
					// that LoadUserInfoCallback checks.
					PermanentSingleton<UserCache>.Instance.GetUserInfo((!string.IsNullOrEmpty(user.ID)) ? user.ID : user.Info.ID, (int)this._iconTexture.Size.x, (int)this._iconTexture.Size.y, user.Type, LoadUserInfoCallback, true, user);
				}
				if (user.Type == UserType.Virtual)
				{
					PermanentSingleton<DataUserLeaderboard>.Instance.GetTextureVirtualFreind(user.Info.Picture.URL, (Texture texture, object data) =>
					{
						this._iconTexture.SetTexture(texture);
					});
				}
			}
		}

		private void LoadUserInfoCallback(UserInfo userInfo, object tagObj)
		{
			// tagObj is the user the request was made for; a reply for a user this avatar no
			// longer shows is ignored.
			if (userInfo != null && tagObj == this._userData)
			{
				this._userData.UpdateInfo(userInfo);
				if (this._userData.Info.Picture != null)
				{
					// _currentIconUrl records the last URL requested.
					this._iconTexture.LoadImage(this._userData.Info.Picture.URL, true, this._iconTexture.Size, null, null);
					this._currentIconUrl = this._userData.Info.Picture.URL;
				}
				if (this._animationEnabled)
				{
					if (this._changeSpriteParticles != null && this._changeSpriteParticles.Length > 0)
					{
						for (int i = 0; i < this._changeSpriteParticles.Length; i++)
						{
							this._changeSpriteParticles[i].gameObject.SetActive(true);
							this._changeSpriteParticles[i].Play();
						}
					}
					// Clearing the flag means later info updates for the same user do not replay
					// the particles.
					this._animationEnabled = false;
				}
			}
		}

		private void GetUserDataCallback(HttpResult httpResult)
		{
			if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
			{
				JSONObject json = JSONObject.Parse(httpResult.ResponseString);
				string userName = json.GetString("name");
				if (this._nameLabel != null)
				{
					this._nameLabel.text = ((!string.IsNullOrEmpty(AvatarControl.DecodeFromUtf8(userName))) ? AvatarControl.DecodeFromUtf8(userName) : AvatarControl.defaultName);
				}
				string url = json.GetString("url");
				url = url.Replace("\\", string.Empty);
				this._iconTexture.LoadImage(url, false, this._iconTexture.Size, null, null);
			}
			else
			{
				Debug.LogException(httpResult.ResponseException);
			}
		}

		[ContextMenu("Reset layers")]
		private void SetLayers()
		{
		}

		private static string DecodeFromUtf8(string input)
		{
			Regex regex = new Regex("\\\\[uU]([0-9A-F]{4})", RegexOptions.IgnoreCase);
			return regex.Replace(input, (Match match) => ((char)int.Parse(match.Groups[1].Value, NumberStyles.HexNumber)).ToString(CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Unsubscribing here keeps the bound user from calling back into a destroyed component.
		/// </summary>
		private void OnDestroy()
		{
			if (this._userData != null)
			{
				this._userData.Change -= this.UserDataOnChange;
			}
		}

		/// <summary>
		/// Resets the portrait and name but keeps the bound user and its subscription, so a later
		/// change to that user redraws the avatar.
		/// </summary>
		public void Clear()
		{
			this._iconTexture.Clear();
			this._nameLabel.text = AvatarControl.defaultName;
		}

		private const string ANIM_IDLE = "Avatar_On";
		private const string ANIM_MOVE = "Avatar_Off";
		[SerializeField]
		private UIWebTexture _iconTexture;
		[SerializeField]
		private UISprite _frameAvatar;
		[SerializeField]
		private UnityEngine.Animation _anim;
		[SerializeField]
		private ParticleSystem[] _changeSpriteParticles;
		[SerializeField]
		private UILabel _nameLabel;
		/// <summary>
		/// Looked up on each access, so the name follows the current localization language.
		/// </summary>
		private static string defaultName
		{
			get
			{
				return ScriptLocalization.Get("Common/Player");
			}
		}

		private bool _MyUser;
		private int _height;
		private string _currentIconUrl;
		private bool _active;
		private bool _animationEnabled;
		private User _userData;
	}
}
