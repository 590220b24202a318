/*
 * Loads the game purchase catalogue as a JSON string through the XSF HTTP manager and keeps the
 * last copy that parsed. A purchase is applied by granting its reward and charging its cost. The
 * caller's callback travels as the request's client object and is recovered in the response
 * handler.
 */
using System;
using CalveVel.Helpers.Http;
using CalveVel.Model.GamePurchases;
using CodeStage.AntiCheat.ObscuredTypes;
using CalveVel.Profile;
using CalveVel.Helpers.XSF;
using CalveVel.Helpers.FileSystem;
using BubbleBirds5.Controller;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Controller
{
	/// <summary>
	/// Класс отвечает за получение всех игровых покупок
	/// </summary>
	public class GamePurchasesManager : PermanentSingleton<GamePurchasesManager>
	{
		/// <summary>
		/// Keeps the previous container when a load fails or parsing returns null, so callers may
		/// receive an older value or null.
		/// </summary>
		public GamePurchasesContainer CurrentContainer { get; private set; }

		public void LoadContainer(Action<GamePurchasesContainer> callback)
		{
			CalveVel.Helpers.Singleton.PermanentSingleton<XSFHttpManager>.Instance.GetFileAsString("GamePurchases.json", LoadsResponseCallback, callback, FileRequestMode.Normal);
		}

		private void LoadsResponseCallback(HttpResult httpResult)
		{
			// Recovered from the request's client object. A missing or differently typed object
			// gives null, and then no callback is made.
			var callback = httpResult.ClientRequestObject as Action<GamePurchasesContainer>;
			if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
			{
				GamePurchasesContainer newContainer = GamePurchasesContainer.Parse(httpResult.ResponseString);
				if (newContainer != null)
				{
					CurrentContainer = newContainer;
				}
			}
			else
			{
				Debug.LogException(httpResult.ResponseException);
			}

			if (callback != null)
			{
				callback(CurrentContainer);
			}
		}

		private void SaveResponseCallback(HttpResult httpResult)
		{
			var callback = httpResult.ClientRequestObject as Action<bool>;
			if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
			{
				if (callback != null) callback(true);
			}
			else
			{
				Debug.LogException(httpResult.ResponseException);
				if (callback != null) callback(false);
			}
		}

		public void ApplyGamePurchase(IGamePurchase gamePurchase)
		{
			// Counts soft-currency purchases in ObscuredPrefs, starting from 0 when the key is
			// absent.
			ObscuredPrefs.SetInt("total_soft_purchases", ObscuredPrefs.GetInt("total_soft_purchases", 0) + 1);

			RewardApplier.Default.ApplyReward(gamePurchase.Reward);

			// The cost is subtracted from goldCoins with no balance check here, so callers must
			// confirm the player can afford it first.
			PermanentSingleton<ProfileController>.Instance.Current.Currency
				.GetCurrency("goldCoins").Value -= gamePurchase.Cost.Value;
		}
	}
}
