/*
 * Applies the boosts chosen for a level and tells GameEventManager when all of them are done.
 * ApplyBoosts first works out the super bird bonus from the SuperBird permanent state. It then
 * sends each boost, by type, to the boss, to the profile's power-up counts or to the shot counter.
 * OnBoostApplied counts finished boosts, sends the board-wide report once the count reaches the
 * list length, and raises BoostApplied only on success. Some branches call OnBoostApplied
 * directly; the boss and shot counter branches don't call it here.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Controller;
using BubbleBirds5.Controller.Permanents;
using BubbleBirds5.Model.Boosts;
using BubbleBirds5.Model.Permanents;
using BubbleBirds5.Model.PowerUps;
using UnityEngine;
using CalveVel.Helpers.Singleton;

namespace BubbleBirds5.Game
{
    public class BoostApplier : Singleton<BoostApplier>
    {
        public event Action<GameBoostType> BoostApplied;
        /// <summary>
        /// Length of the last boost list, which is the target that OnBoostApplied counts up to.
        /// </summary>
        private int _boostsListCount;
        /// <summary>
        /// Reset only in Init, so the count keeps rising across repeated ApplyBoosts calls until
        /// Init runs again.
        /// </summary>
        private int _appliedBoostCount;
        
        public const int SUPER_BIRD_PERMANENT_COUNT = 5;
        public const int SUPER_BIRD_OFFER_COUNT = 2;
        
        /// <summary>
        /// Extra moves from the SuperBird permanent. They are folded into the first ExtraMoves
        /// boost or granted on their own after the loop.
        /// </summary>
        private int _superBirdCount;

        public override void Init()
        {
            base.Init();
            _boostsListCount = 0;
            _appliedBoostCount = 0;
        }

        public void ApplyBoosts(List<Boost> boostsList)
        {
            _superBirdCount = 0;
            // A full purchase takes precedence over a temporary offer, so the two amounts are
            // never added together.
            if (PermanentSingleton<PermanentController>.Instance.IsPurchase(PermanentType.SuperBird))
            {
                _superBirdCount += SUPER_BIRD_PERMANENT_COUNT;
            }
            else if (PermanentSingleton<PermanentController>.Instance.IsTemporaryPermanent(PermanentType.SuperBird))
            {
                _superBirdCount += SUPER_BIRD_OFFER_COUNT;
            }
            
            _boostsListCount = boostsList.Count;
            if (_boostsListCount > 0)
            {
                for (int i = 0; i < _boostsListCount; i++)
                {
                    switch (boostsList[i].Type)
                    {
                        case GameBoostType.BossHP:
                            if (Singleton<GameBoardManager>.Instance.GetBossReference() != null)
                            {
                                Singleton<GameBoardManager>.Instance.GetBossReference().PlayBoostAnimation(BoostConsts.BossDamage);
                            }
                            else
                            {
                                Debug.LogError("Incorrect boost type: " + boostsList[i].Type + ", boss reference = null");
                                OnBoostApplied(GameBoostType.BossHP, false);
                            }
                            break;
                        case GameBoostType.ComboPowerUps:
                            PermanentSingleton<ProfileController>.Instance.Current.PowerUps.SetPowerUpCount(PowerUpType.Bomb, PermanentSingleton<ProfileController>.Instance.Current.PowerUps.GetPowerUpCount(PowerUpType.Bomb) + 1);
                            PermanentSingleton<ProfileController>.Instance.Current.PowerUps.SetPowerUpCount(PowerUpType.Rainbow, PermanentSingleton<ProfileController>.Instance.Current.PowerUps.GetPowerUpCount(PowerUpType.Rainbow) + 1);
                            OnBoostApplied(GameBoostType.ComboPowerUps, true);
                            Singleton<GameEventManager>.Instance.ReportSetPowerUp(PowerUpType.Bomb);
                            break;
                        case GameBoostType.ExtraMoves:
                            // The super birds are added to this animation: 8 plus 5 for a bought
                            // SuperBird gives 13 moves. Zeroing the count stops the check after
                            // the loop from granting them again.
                            Singleton<ShotCounter>.Instance.PlayBoostAnimation(BoostConsts.ExtraMovesCount + _superBirdCount);
                            _superBirdCount = 0;
                            break;
                        case GameBoostType.FreeBoost3:
                            Singleton<ShotCounter>.Instance.PlayBoostAnimation(3);
                            break;
                        case GameBoostType.FreeBoost5:
                            Singleton<ShotCounter>.Instance.PlayBoostAnimation(5);
                            break;
                        default:
                            Debug.LogError("Unknown boost type: " + boostsList[i].Type);
                            // An unknown type still counts toward completion. It is reported as a
                            // failed ExtraMoves, so BoostApplied is not raised.
                            OnBoostApplied(GameBoostType.ExtraMoves, false);
                            break;
                    }
                }

                // Reached when no ExtraMoves boost used up the super birds; for example, a
                // FreeBoost3 list with the offer gives 3 moves, then 2 more.
                if (_superBirdCount > 0)
                {
                    Singleton<ShotCounter>.Instance.PlayBoostAnimation(_superBirdCount);
                    _superBirdCount = 0;
                }
            }
            else
            {
                if (_superBirdCount > 0)
                {
                    Singleton<ShotCounter>.Instance.PlayBoostAnimation(_superBirdCount);
                    _superBirdCount = 0;
                }
                else
                {
                    // With nothing to apply, this single failed call still finishes the set: 1 is
                    // at least 0, so ReportBoostsApplied fires at once.
                    OnBoostApplied(GameBoostType.ExtraMoves, false);
                }
            }
        }

        public void OnBoostApplied(GameBoostType type, bool result)
        {
            _appliedBoostCount++;
            if (_appliedBoostCount >= _boostsListCount)
            {
                Singleton<GameEventManager>.Instance.ReportBoostsApplied();
            }

            if (result && BoostApplied != null)
            {
                BoostApplied(type);
            }
        }

        public override void Dispose()
        {
            BoostApplied = null;
            base.Dispose();
        }
    }
}
