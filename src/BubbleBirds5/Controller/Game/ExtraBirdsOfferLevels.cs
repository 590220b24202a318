/*
 * Turns the extra-birds offer on and off from level progress and keeps its state in ObscuredPrefs.
 * The offer applies from level 38. A coin purchase of extra moves ends it and records the current
 * level. After later wins it starts again once 10 more levels are reached. OnInit subscribes to
 * round-end and extra-move events and rechecks the state; OnDestroy unsubscribes.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Controller;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Game;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile.Progress;

namespace BubbleBirds5.Controller.Game {
    public class ExtraBirdsOfferLevels : IExtraBirdsOffer {
        private const string OFFER_LEVELS_START = "OfferLevelsStart";
        private const string LAST_LEVEL_BUY_EXTRA_BIRDS = "LastLevelBuyExtraBirds";

        private const int MIN_LEVEL_ACTIVATION = 38;
        private const int COUNT_COMPLETED_LEVEL = 10;

        public bool IsActive => IsAvaliable && IsStarted;

        private bool IsAvaliable => CurrentLevel >= MIN_LEVEL_ACTIVATION;
        private int CurrentLevel {
            get {
                // With no level progress yet, the level counts as 0.
                ILevelProgress pr = PermanentSingleton<ProfileController>.Instance.Current.GetProgress().GetLastLevelProgress();
                if (pr != null) {
                    return pr.LevelNumber;
                }
                return 0;
            }
        }
        private bool IsStarted {
            // Defaults to true, so the offer starts already active.
            get => ObscuredPrefs.GetBool(OFFER_LEVELS_START, true);
            set => ObscuredPrefs.SetBool(OFFER_LEVELS_START, value);
        }

        private int LastLevelBuyExtraBirds {
            get => ObscuredPrefs.GetInt(LAST_LEVEL_BUY_EXTRA_BIRDS, 0);
            set => ObscuredPrefs.SetInt(LAST_LEVEL_BUY_EXTRA_BIRDS, value);
        }

        public void OnInit() {
            GEvents.AddListener<EndRoundGame>(OnEndRound);
            GEvents.AddListener<ExtraMoves>(OnExtraMoves);

            CheckActiveOffer();
        }

        public void OnDestroy() {
            GEvents.RemoveListener<EndRoundGame>(OnEndRound);
            GEvents.RemoveListener<ExtraMoves>(OnExtraMoves);
        }

        private void CheckActiveOffer() {
            if (!IsStarted) {
                // Example: a purchase at level 40 keeps the offer off at level 49 (9 < 10) and
                // turns it on at level 50.
                bool eventStart = (CurrentLevel - LastLevelBuyExtraBirds) >= COUNT_COMPLETED_LEVEL;
                IsStarted = eventStart;
            }
        }

        private void OnEndRound(EndRoundGame data) {
            if(IsAvaliable && data.isWin) {
                CheckActiveOffer();
            }
        }

        private void OnExtraMoves(ExtraMoves e) {
            if(IsAvaliable && IsStarted) {
                // Moves granted for an ad leave the offer running.
                if(e.isAds == false) {
                    IsStarted = false;
                    LastLevelBuyExtraBirds = CurrentLevel;
                }
            }
        }
    }
}
