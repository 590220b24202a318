/*
 * Holds purchases serialized as {"purchases":[...]}, with each element parsed by
 * GamePurchaseBase.Parse. AddGamePurchase and Merge skip a purchase equal to one already held,
 * while Parse adds every element as read. Lookups search the list in order, by equality, ID or
 * reward type.
 */
using System;
using Boomlagoon.JSON;
using System.Collections.Generic;
using CalveVel.Model.Rewards;

namespace CalveVel.Model.GamePurchases
{
	public class GamePurchasesContainer
	{
		private List<IGamePurchase> _gamePurchases;
	
		private GamePurchasesContainer ()
		{
			_gamePurchases = new List<IGamePurchase>();
		}

		/// <summary>
		/// A new container on each access, so filling it affects no other caller.
		/// </summary>
		public static GamePurchasesContainer Empty { get { return new GamePurchasesContainer(); } }

		public static GamePurchasesContainer Parse(string str)
		{
			return Parse (JSONObject.Parse (str));
		}
		
		public static GamePurchasesContainer Parse(JSONObject obj)
		{
			var gamePurchasesContainer = new GamePurchasesContainer ();
			
			var gamePurchases = obj.GetArray("purchases");
			var gamePurchasesCount = gamePurchases.Length;
			for (var i = 0; i < gamePurchasesCount; i++)
			{
				// One element with an unknown type throws and aborts the whole parse.
				IGamePurchase gamePurchase = GamePurchaseBase.Parse(gamePurchases[i].Obj);
				gamePurchasesContainer._gamePurchases.Add(gamePurchase);
			}

			return gamePurchasesContainer;
		}

		public static GamePurchasesContainer Merge(GamePurchasesContainer container1, GamePurchasesContainer container2)
		{
			// Every item is cloned, so the result shares no purchase objects with either input; a
			// purchase in both inputs is kept once, container1's copy first.
			var returnContainer = new GamePurchasesContainer();

			var gamePurchasesCount = container1._gamePurchases.Count;
			for (var i = 0; i < gamePurchasesCount; i++)
			{
				returnContainer.AddGamePurchase(container1._gamePurchases[i].Clone());
			}
			
			gamePurchasesCount = container2._gamePurchases.Count;
			for (var i = 0; i < gamePurchasesCount; i++)
			{
				returnContainer.AddGamePurchase(container2._gamePurchases[i].Clone());
			}

			return returnContainer;
		}

		public bool Contains(IGamePurchase gamePurchase)
		{
			// Relies on the purchases' Equals, so ID, reward, cost and runtime class must all
			// match.
			var item = _gamePurchases.Find(x => Equals(x, gamePurchase));
			return item != null;
		}
		
		public bool Contains(string id)
		{
			var item = _gamePurchases.Find(x => x.ID == id);
			return item != null;
		}
		
		public void AddGamePurchase(IGamePurchase gamePurchase)
		{
			// Equal purchases are dropped silently; two with the same ID but different costs are
			// both kept.
			if (!Contains(gamePurchase))
			{
				_gamePurchases.Add(gamePurchase);
			}
		}

		public override string ToString()
		{
			return ToJSON().ToString();
		}

		public JSONObject ToJSON()
		{
			JSONObject returnObj = new JSONObject();

			var arr = new JSONArray();

			var gamePurchasesCount = _gamePurchases.Count;
			for (var i = 0; i < gamePurchasesCount; i++)
			{
				arr.Add(_gamePurchases[i].ToJSON());
			}

			returnObj.Add("purchases", arr);

			return returnObj;
		}

		public override bool Equals(object obj)
		{
			var tmp = obj as GamePurchasesContainer;
			if (tmp == null)
			{
				return false;
			}

			return Equals(tmp);
		}

		protected bool Equals(GamePurchasesContainer other)
		{
			return Equals(_gamePurchases, other._gamePurchases);
		}

		public override int GetHashCode()
		{
			return _gamePurchases != null ? _gamePurchases.GetHashCode() : 0;
		}

		public IEnumerable<IGamePurchase> GetItems()
		{
			return _gamePurchases;
		}

		public IGamePurchase GetItem(string id)
		{
			// First match wins; null when no purchase has that ID.
			return _gamePurchases.Find(x => x.ID == id);
		}

		public IGamePurchase GetItem<T>() where T : IReward
		{
			Type type = typeof (T);
			// Matches the reward's exact runtime type, so a reward subclassing T is not found;
			// null when nothing matches.
			return _gamePurchases.Find(x => x.Reward.GetType() == type);
		}
	}
}
