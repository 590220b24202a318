/*
 * Turns a reward object into profile changes by testing its runtime type and dispatching to a
 * method for that kind of reward. Currency, energy, power-up and boost rewards change the profile
 * or energy singletons directly. A combo reward is unpacked, and each reward inside it goes back
 * through the same dispatch. Special and permanent rewards are passed to RewardApplyController.
 * The class keeps no per-instance state.
 */
using System;

using BubbleBirds5.Controller.Shop;
using BubbleBirds5.GlobalEvents;
using BubbleBirds5.Model.Rewards;
using BubbleBirds5.Energy.Logic;
using BubbleBirds5.Settings;
using static BubbleBirds5.GlobalEvents.GE_Common;

using CalveVel.Controller.Reward;
using CalveVel.Helpers.Singleton;
using CalveVel.Model.Rewards;

namespace BubbleBirds5.Controller
{
	public class RewardApplier : IRewardApplier {
		private static System.Action asi;
		private RewardApplier() {
		}

		public static RewardApplier Default {
			// Each read builds a new instance, so callers never share one.
			get { return new RewardApplier();}
		}

		/// <summary>
		/// The type tests run in order and the first match wins. A reward whose type matches none
		/// of them is ignored without error.
		/// </summary>
		public void ApplyReward( IReward reward ){
			if (reward is CurrencyReward)
				ApplyCoinsReward (reward as CurrencyReward);
			else if (reward is EnergyReward)
				ApplyEnergyReward (reward as EnergyReward);
			else if (reward is ComboReward) {
				var combo = reward as ComboReward;
				var rewards = combo.GetRewards ();
				foreach( IReward rew in rewards ) {
					// This recursion flattens nested combos depth-first, in the order GetRewards
					// returns them.
					ApplyReward (rew);
				}
			} else if (reward is global::Model.Rewards.PowerUpReward)
				ApplyPowerUpReward (reward as global::Model.Rewards.PowerUpReward);
			else if (reward is BoostReward)
				ApplyBoostReward (reward as BoostReward);
			else if (reward is SpecialReward) {
				var spetRewrad = reward as SpecialReward;

				var manager = PermanentSingleton<RewardApplyController>.Instance;
				// The special reward's contents are applied in Both mode with their names shown in
				// the title. When the controller reports completion, an UpdateUIShop event is
				// posted.
				manager.ApplyRewards (spetRewrad.Rewards, new InfoApplyReward () {
					place = this.ToString (),
					CurrentMode = InfoApplyReward.ApplyMode.Both,
					showNameRewardsToTitle=true,
					onCompleteApply=()=>{
						GEvents.Report(new UpdateUIShop());
					}
				});
			} else if (reward is PermanentReward){
				ApplyPermanentReward (reward as PermanentReward);
			}
		}

		private void ApplyCoinsReward( CurrencyReward reward ){
			// The reward amount is added to the current "goldCoins" balance instead of replacing
			// it.
			PermanentSingleton<ProfileController>.Instance.Current.Currency.GetCurrency ("goldCoins").Value += reward.Currency.Value;
		}

		private void ApplyEnergyReward( EnergyReward reward ){
			// Energy is clamped to 5 unless the reward changes the maximum or more than 5 is already held.
			// Example: 4 held plus a reward of 3 gives 5, not 7; with ChangeMax it gives 7.
			if (PermanentSingleton<EnergyController>.Instance.ProfileEnergy <= GameplaySettings.Profile.MaxLive && PermanentSingleton<EnergyController>.Instance.ProfileEnergy + reward.Value > GameplaySettings.Profile.MaxLive && !reward.ChangeMax) {
				PermanentSingleton<EnergyController>.Instance.ProfileEnergy = GameplaySettings.Profile.MaxLive;
			} else {
				PermanentSingleton<EnergyController>.Instance.ProfileEnergy += reward.Value;
			}
		}

		private void ApplyBundleEnergyReward( EnergyReward reward ){
			PermanentSingleton<EnergyController>.Instance.ProfileEnergy += reward.Value;
		}

		private void ApplyPowerUpReward( global::Model.Rewards.PowerUpReward reward ){
			// The count is read, increased and written back. For example, 2 held plus a reward of
			// 3 stores 5.
			int count = PermanentSingleton<ProfileController>.Instance.Current.PowerUps.GetPowerUpCount (reward.PowerUpType);
			count += reward.Count;
			PermanentSingleton<ProfileController>.Instance.Current.PowerUps.SetPowerUpCount (reward.PowerUpType, count);
		}

		private void ApplyBoostReward( BoostReward reward ){
			PermanentSingleton<ProfileController>.Instance.Current.Boosts.AddBoost (reward.BoostType, reward.Count);
		}

		private void ApplyPermanentReward( PermanentReward reward ){
			var manager = PermanentSingleton<RewardApplyController>.Instance;
			// The permanent reward's ID is converted to a reward type and applied once in
			// LogicOnly mode, with no place set.
			var type = RewardApplyController.ConvertPermanent (reward.ID);
			int count = 1;
			manager.ApplyReward (type, count, new InfoApplyReward(){
				CurrentMode = InfoApplyReward.ApplyMode.LogicOnly
			});
		}
	}
}
