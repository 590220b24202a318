/*
 * Arranges the level's power-up slots and relays their events. Awake subscribes to every item;
 * ItemClicked and PlusClicked are re-raised only while Enabled, and OnSetPowerUpToNest passes
 * straight through. SetPowerUps runs once per level: it disables every item, then walks the
 * PowerUpType values in Enum.GetValues order and gives the i-th value to the i-th item with its
 * lock state, power-up data, count and enabled flag. It also listens once to the tutorial
 * component; the first change blocks touch and, for a power-up strip, opens the matching item, and
 * that item's tween completion lifts the block.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Controller;
using BubbleBirds5.Game;
using BubbleBirds5.Model.Level;
using BubbleBirds5.Model.PowerUps;
using BubbleBirds5.Model.Tutorial;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using CalveVel.Profile.Progress;
using CalveVel.Tutorial;

namespace BubbleBirds5.View.PowerUps
{
    public class PowerUpsView : MonoBehaviour
    {
        public event Action<PowerUpViewItem> ItemClicked;
        public event Action<PowerUpViewItem> PlusClicked;
        public event Action<PowerUpViewItem> OnSetPowerUpToNest;

        [SerializeField]
        private UIGrid _itemsTable;

		[SerializeField]
		private List<PowerUpViewItem> _items;

		private TutorialComponent _tutorialComponent;
		private BubbleBirds5.Model.Tutorial.Tutorial _tutorial;
	    private bool _enabled;
		private bool _enableEvents;

	    public bool Enabled
	    {
		    get { return _enabled; }
		    set
		    {
			    // Pushes the value to every item; the getter returns the last value set, not the
			    // items' own state.
			    _enabled = value;
				for (int i = 0; i < _items.Count; i++)
				{
					_items[i].Enabled = Enabled;
				}
		    }
	    }

		public bool EnableEvents
		{
			get { return _enableEvents; }
			set
			{
				_enableEvents = value;
				for (int i = 0; i < _items.Count; i++)
				{
					_items[i].EnableEvents = _enableEvents;
				}
			}
		}

        #region Unity
        private void Awake()
		{
			for (int i = 0; i < _items.Count; i++)
			{
				_items[i].ItemClicked += OnItemClicked;
                _items[i].PlusClicked += OnPlusClicked;
                _items[i].OnSetPowerUpToNest += SetPowerUpToNest;
			}
		}
		#endregion
		#region General methods
		private void OnPlusClicked(PowerUpViewItem powerUpViewItem)
		{
			if (Enabled && PlusClicked != null)
			{
				PlusClicked(powerUpViewItem);
			}
		}

        private void OnItemClicked(PowerUpViewItem powerUpViewItem)
		{
			if(Enabled && ItemClicked != null )
            {
				ItemClicked(powerUpViewItem);
			}
		}

        private void SetPowerUpToNest(PowerUpViewItem powerUpViewItem)
        {
            if (OnSetPowerUpToNest != null)
            {
                OnSetPowerUpToNest(powerUpViewItem);
            }
        }

		/// <summary>
		/// Возвращает итем пауэр апа по типу или null, если итема нет
		/// </summary>
		public PowerUpViewItem GetItem(PowerUpType type)
		{
			// Call after SetPowerUps: Find reads PowerUp.Type on each item it checks, so an item
			// without a PowerUp would throw. The first match is returned.
			return _items.Find(x => x.PowerUp.Type == type);
		}

		public void SetPowerUps(Level level, PowerUpsComponent powerUpsComponent, TutorialComponent tutorialComponent, BubbleBirds5.Model.Tutorial.Tutorial tutorial)
		{
			_tutorialComponent = tutorialComponent;
			_tutorial = tutorial;
			// Parses the profile's "tutorial" setting as TutorialShowType; Enum.Parse throws for a
			// missing or unknown name.
			TutorialShowType tutorialSettings = (TutorialShowType)Enum.Parse(typeof(TutorialShowType), (string)PermanentSingleton<ProfileController>.Instance.Current.Settings.GetPlayerSettings("tutorial"));
			// Added here and removed inside the handler, so only the first change after this call
			// is handled.
			_tutorialComponent.AddPropertyChangeAction(TutorialComponentOnPropertyChanged);
			int i = 0;

			for (i = 0; i < _items.Count; i++)
			{
				// Every item starts disabled with events off; the loop below can only re-enable
				// items, and EnableEvents stays off until a caller sets it.
				_items[i].Enabled = false;
                _items[i].EnableEvents = false;
            }
			
			List<PowerUpTutorialStrip> powerUpTutorialStrips = new List<PowerUpTutorialStrip>(tutorial.GetStrips<PowerUpTutorialStrip>());
			i = 0;
			// Values map to items by position, so the list must follow PowerUpType order and hold
			// at least one item per value.
			foreach (PowerUpType powerUpType in Enum.GetValues(typeof(PowerUpType)))
			{

			    #region Проверка на закрытость пауэр ап
                PowerUpTutorialStrip strip = powerUpTutorialStrips.Find(x => x.PowerUp == powerUpType);
			    bool flagOpen = false;
                if (strip != null)
                {
                    LevelsProgressComponentBase levelsComponent = PermanentSingleton<ProfileController>.Instance.Current.GetProgress();
                    ILevelProgress levelProgress = levelsComponent.GetLastLevelProgress();
                    // A strip at level 10 unlocks once the last level progress is 10 or more, and
                    // 9 keeps it locked; a type with no strip stays locked.
                    flagOpen = (levelProgress.LevelNumber >= Level.GetLevelNumber(strip.LevelID));
			    }
			    _items[i].Visible = flagOpen;
                #endregion

				if (!level.ContainsAvailibalePowerUp(powerUpType))
				{
					// Types the level does not offer still get a bare PowerUp, so icon and type
					// lookups work, but they are disabled below.
					_items[i].PowerUp = new PowerUp(powerUpType);
                } 
				else
				{
					_items[i].PowerUp = level.GetAvailibalePowerUp(powerUpType);
				}
                
				// The shown count comes from the component passed in, while the badge logic reads
				// the profile count.
				_items[i].Count = powerUpsComponent.GetPowerUpCount(powerUpType);
				_items[i].Enabled = level.ContainsAvailibalePowerUp(powerUpType);
				i++;
			}
			powerUpTutorialStrips.Clear();
			_itemsTable.Reposition();
		}

		private void TutorialComponentOnPropertyChanged(IProfileComponent profileComponent, string s, object arg3)
		{
			// Blocks touch first; each path below either opens an item, whose completion unblocks
			// touch, or unblocks right away.
			GameEventManager.ReportActiveBlockTouch(true);
			_tutorialComponent.RemovePropertyChangeAction(TutorialComponentOnPropertyChanged);
			ITutorialStrip tutorialStrip = _tutorial.GetStrip((string)arg3);
		    // When the openAllLevel build setting is on, no slot plays its opening.
		    if (tutorialStrip is PowerUpTutorialStrip && !BuildDataSettings.Get.openAllLevel)
			{
				PowerUpTutorialStrip powerUpTutorialStrip = tutorialStrip as PowerUpTutorialStrip;
				var itemPanel = _items.Find(x => x.PowerUp.Type == powerUpTutorialStrip.PowerUp);
				if (itemPanel != null)
				{
					itemPanel.Open();
				}
				else
				{
					GameEventManager.ReportActiveBlockTouch(false);
				}
			}
			else
			{
				GameEventManager.ReportActiveBlockTouch(false);
			}
		}

		public void ResetItemsCounter()
		{
			for (int i = 0; i < _items.Count; i++)
			{
				// Zeroes only the shown counts; the profile counts that drive the badges stay
				// unchanged.
				_items[i].ResetCount();
			}
		}

		private void OnDestroy()
		{
			for (int i = 0; i < _items.Count; i++)
			{
				// Click handlers are removed before the list is cleared.
				_items[i].ItemClicked -= OnItemClicked;
                _items[i].PlusClicked -= OnPlusClicked;
			}
            _items.Clear();
		}
		#endregion
	}
}
