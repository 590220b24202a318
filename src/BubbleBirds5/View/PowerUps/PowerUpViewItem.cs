/*
 * Drives one power-up slot in the power-up bar. The PowerUp, Enabled, Visible, Selected and Count
 * setters each rerun ApplyProperties, which sets the icon sprite and toggles the count badge, the
 * add icon and the lock from the flags and the owned count. Once a power-up is set, the owned
 * count is read from the profile, and the item refreshes when the profile reports a change for its
 * type, listening only while enabled. A tap raises PlusClicked when nothing is owned and
 * ItemClicked otherwise. Open waits for the lock animation, reveals the slot, tweens the shown
 * count up, and then raises OnSetPowerUpToNest.
 */
using System;
using System.Collections;
using BubbleBirds5.Controller;
using BubbleBirds5.Game;
using BubbleBirds5.Model.PowerUps;
using DG.Tweening;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using CalveVel.Profile.Progress;

namespace BubbleBirds5.View.PowerUps
{
    public class PowerUpViewItem : MonoBehaviour
    {
        [Serializable]
        public sealed class PowerUpItem
        {
            public GameObject viewPowerUp;
            public PowerUpType type;
        }

        public event Action<PowerUpViewItem> ItemClicked;
        public event Action<PowerUpViewItem> PlusClicked;
        public event Action<PowerUpViewItem> OnSetPowerUpToNest;

        [SerializeField]
        private UISprite _powerUpIcon;

        [SerializeField]
        private UISprite _countBackground;

        [SerializeField]
        private UILabel _countLabel;

        [SerializeField]
        private GameObject _IconNumber;

        [SerializeField]
        private GameObject _IconAdd;

        [SerializeField]
        private GameObject _ParentIconPowerUp;

        [SerializeField]
        private UnityEngine.Animation _lockAnimation;

        [SerializeField]
        private GameObject _lockObj;

        private PowerUp _powerUp;
	    private bool _enabled;
        /// <summary>
        /// Starts true, so a new item reacts to taps until a parent turns events off.
        /// </summary>
        private bool _enableEvents = true;

        private bool _visible;
        private bool _selected;

        /// <summary>
        /// Number shown in the count label; it can differ from ExistCountPowerUp, which comes from
        /// the profile.
        /// </summary>
        private int _count;

        /// <summary>
        /// Target of the count tween while Open holds Count at zero.
        /// </summary>
        private int _tempCount;

	    public PowerUp PowerUp
	    {
		    get { return _powerUp; }
		    set
		    {
			    _powerUp = value;
                ApplyProperties();
            }
	    }

		public bool Enabled
		{
			get { return _enabled; }
			set
			{
				_enabled = value;
                ApplyProperties();
			}
		}

        public bool Visible
        {
            get { return _visible; }
            set
            {
                _visible = value;
                ApplyProperties();
            }
        }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                ApplyProperties();
            }
        }

        public bool EnableEvents
        {
            get { return _enableEvents; }
            set { _enableEvents = value; }
        }

        public int Count
		{
			get { return _count; }
			set
			{
				// The label and properties refresh only on a real change; "D" writes plain digits,
				// so 7 shows as "7".
				if (_count != value)
				{
					_count = value;
					_countLabel.text = Count.ToString("D");
					ApplyProperties();
				}
			}
		}

        public int ExistCountPowerUp
        {
            get
            {
                // Without a power-up the shown Count is used. With one, the profile count wins, so
                // the badges follow the profile even when Count was set to something else.
                if (PowerUp == null)
                    return Count;
                return PermanentSingleton<ProfileController>.Instance.Current.PowerUps.GetPowerUpCount(PowerUp.Type);
            }
        }

        #region Unity
        private void Awake()
		{
			
		}

        private void OnEnable()
        {
            // Added in OnEnable and removed in OnDisable, so an inactive item ignores count
            // changes.
            PermanentSingleton<ProfileController>.Instance.Current.PowerUps.PowerUpCountChanged += OnCountPowerUpChanged;
        }

        private void OnDisable()
        {
            // Checks the singleton and current profile first, so disabling while they are gone
            // skips the unsubscribe instead of throwing.
            if (PermanentSingleton<ProfileController>.Exist && PermanentSingleton<ProfileController>.Instance.Current != null)
            {
                PermanentSingleton<ProfileController>.Instance.Current.PowerUps.PowerUpCountChanged -= OnCountPowerUpChanged;
            }
        }
		#endregion

	    private void OnCountPowerUpChanged(PowerUpType type, int currentNumber)
	    {
            // Only changes for this item's type refresh it, and PowerUp must be set because its
            // Type is read.
            if (type == PowerUp.Type)
                ApplyProperties();
	    }

        #region General methods
        private void OnClick()
		{
		    // With nothing owned, a tap asks for more and ignores Visible; with stock, the item
		    // must also be Visible. Both paths need EnableEvents and Enabled, and play the tap
		    // sound before raising.
		    if (ExistCountPowerUp <= 0)
			{
				if (EnableEvents && Enabled)
                {
                    PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.TapButton);
                    if (PlusClicked != null)
				    {
					    PlusClicked(this);
				    }
			    }
		    }
		    else
		    {
				if (EnableEvents && Visible && Enabled)
                {
                    PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.TapButton);
                    if (ItemClicked != null)
				    {
					    ItemClicked(this);
				    }
			    }
		    }
		}

	    private void OnPress(bool isPressed)
	    {
	        if (isPressed)
	        {
	            // Shrinks to 90% while pressed and returns to full scale on release.
	            transform.localScale = Vector3.one * 0.9f;
	        }
	        else
	        {
                transform.localScale = Vector3.one;
	        }
	    }

        private void SetVisibleIconPowerUp(bool val)
        {
            if (_ParentIconPowerUp != null)
            {
                NGUITools.SetActive(_ParentIconPowerUp, val);
            }
        }

        private void SetIconPowerUp(PowerUpType type)
        {
            // The sprite name is "powerup" followed by the enum member name, so every type needs a
            // matching sprite in the atlas.
            _powerUpIcon.spriteName = "powerup" + type.ToString();
            NGUITools.SetActive(_powerUpIcon.gameObject, true);
        }

        private void ApplyProperties()
        {
            if (PowerUp != null)
            {
                SetIconPowerUp(PowerUp.Type);
	        }

	        // A visible, unselected item shows exactly one of these: the add icon when the owned
	        // count is 0 or less, the number otherwise. Selected or hidden items show neither, and
	        // the lock shows whenever Visible is false.
	        bool flagIconAdd = !Selected && ExistCountPowerUp <= 0 && Visible;
            bool flagIconNumber = Visible && !(Selected || ExistCountPowerUp <= 0);
            NGUITools.SetActive(_IconNumber, flagIconNumber);
            NGUITools.SetActive(_IconAdd, flagIconAdd);
            SetVisibleIconPowerUp(Visible);
            NGUITools.SetActive(_lockObj, !Visible);
        }

        public void Open()
        {
			// The icon hides at once and appears only after the lock animation finishes.
			SetVisibleIconPowerUp(false);
            StartCoroutine(Waiting());
        }
        IEnumerator Waiting()
        {
            while (true)
            {
                // Checks once per frame until the "(xHD) Lock open" clip stops; if the clip is not
                // playing, the loop exits right away.
                if (!_lockAnimation.IsPlaying("(xHD) Lock open"))
                {
                    break;
                }
                yield return new WaitForEndOfFrame();
            }
            // The count is saved, zeroed and tweened back, so 3 passes 0, 1, 2, 3. Setting Visible
            // reapplies the properties, which hides the lock.
            _tempCount = Count;
            Count = 0;
            Visible = true;
            ScaleFinished();
        }

        private void ScaleFinished()
        {
            // Tweens a float from 0 to _tempCount over 0.5 s; SetTarget ties the tween to this
            // object so it can be looked up or killed by target.
            DOTween
                .To(() => 0f, OnValueUpdated, _tempCount, .5f)
                .SetTarget(gameObject)
                .OnComplete(EndAddTutorialPowerUp);
        }

        private void EndAddTutorialPowerUp()
        {
            // Releases the touch block that PowerUpsView set before calling Open, then reports
            // that the slot is ready.
            GameEventManager.ReportActiveBlockTouch(false);
            if (OnSetPowerUpToNest != null)
            {
                OnSetPowerUpToNest(this);
            }
        }

	    private void OnValueUpdated(float value)
        {
            // The cast truncates, so the label steps only as the tween passes each whole number.
            Count = (int)value;
        }

        public void ResetCount()
        {
            Count = 0;
        }
        #endregion
    }
}
