/*
 * Tracks the count of one inventory item, with its localization key and icon name looked up in
 * Init. It notifies registered listeners whenever Count changes through its setter. Init must run
 * before Parse or ToJson, since both use the Id's enum name as the JSON key.
 */
using System;
using Boomlagoon.JSON;
using BubbleBirds5.Controller.Shop;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace Calvevel.Model.inventory
{
	public class InventoryItem : IInventoryItem
	{
		public MetaGameConsts.InventoryItemId Id { get; private set; }

		private string _localizationKey;
		private string _icon;

		public string LocalizationKey
		{
			get { return _localizationKey ?? string.Empty; }
			private set { _localizationKey = value; }
		}
		public string Icon
		{
			get { return _icon ?? string.Empty; }
			private set { _icon = value; }
		}

		private int _count;
		private Action<MetaGameConsts.InventoryItemId, int> _callback;

		public int Count
		{
			get { return _count; }
			set
			{
				if (_count != value)
				{
					_count = value;
					if (_callback != null)
						_callback.Invoke(Id, Count);
				}
			}
		}

		public void Init(MetaGameConsts.InventoryItemId id)
		{
			Id = id;
			LocalizationKey = MetaGameConsts.InventoryLocalizationKeys[id];
			Icon = PermanentSingleton<RewardApplyController>.Instance.GetNameIconForReward(
				RewardApplyController.ConvertInventoryToReward(id));
			// Fires listeners only if the count was not already 0.
			Count = 0;
		}

		public void Parse(JSONObject obj)
		{
			if (obj.ContainsKey(Id.ToString()))
				_count = (int) obj.GetNumber(Id.ToString());
		}

		public void AddCountChangeListener(Action<MetaGameConsts.InventoryItemId, int> callback)
		{
			// Removing first keeps the same delegate from being registered twice.
			_callback -= callback;
			_callback += callback;
		}

		public void RemoveCountChangeListener(Action<MetaGameConsts.InventoryItemId, int> callback)
		{
			_callback -= callback;
		}

		public void ClearCountChangeListeners()
		{
			_callback = null;
		}

		public JSONObject ToJson()
		{
			var jsonObject = new JSONObject();
			jsonObject.Add(Id.ToString(), Count);
			return jsonObject;
		}
	}
}
