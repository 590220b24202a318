/*
 * Plays sound effects through a fixed pool of AudioSources and crossfades background music across
 * a ring of music AudioSources. Callers name a sound by ClipType. GetClipByType turns it into a
 * clip assigned in the Inspector, picking a random variant for types backed by arrays, and
 * PlayEffect hands that clip to the first idle source. PlayMusic records the requested clip as the
 * active clip, fades the playing music source to silence with DOTween, moves to the next source
 * and fades the new clip in there. Mute state follows the player's "music" and "sound" settings
 * and is forced on while ads show or the application lacks focus.
 */
using System;
using System.Collections;
using BubbleBirds5.GlobalEvents;
using DG.Tweening;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;

namespace BubbleBirds5.Controller
{
    public class AudioManager: PermanentSingleton<AudioManager>
    {
        //----------------------------------------------------------------------------------------------------
        public enum ClipType {
            /// <summary>
            /// GetClipByType turns each ClipType value into a clip. None has no case there, nor
            /// does any integer cast to ClipType outside the declared values, so it resolves to
            /// null. Playing it through PlayEffect then does nothing, and GetClipLength reports 0.
            /// </summary>
            None,
            // UI & Effects
            TapButton,
            TapPlanet,
            TapLevel,
            PointsCounting,
            OpenOneStar,
            OpenTwoStars,
            OpenThreeStars,
            PopupOpen,
            PopupClose,
            PopupLevelStart,
            // Purchases
            PurchaseMade,
            StoreOpen,
            RefillEnergy,
            // Boys and Dogs
            BoySad,
            BoyHappy,
            DogBreathe,
            // Game
            MatchX1,
            MatchX3,
            MatchX5,
            BlowupX1,
            BlowupX3,
            BlowupX5,
            DestroyX1,
            DestroyX3,
            DestroyX5,
            BurnX1,
            BurnX3,
            BurnX5,
            NoMatch,
            SwapBirds,
            BrakeCage,
            NestFree,
            SaveAnimal,
            BirdShot,
            // Game (obstacles)
            IceCrack,
            ZombieEat,
            TornadoHit,
            TornadoDisappear,
            ElectricBird,
            SarcophagusOpen,
            SarcophagusClose,
            SarcophagusBreak,
            // Game (boss)
            BossLoseHp,
            BossGenerateBirds,
            // Game (collectors)
            BirdCollectLocation1,
            BirdCollectLocation2,
            BirdCollectLocation3,
            BirdCollectLocation4,
            BirdCollectLocation5,
            BirdCollectLocation6,
            BirdCollectLocation7,
            // Game (powerups)
            PowerupSet,
            PowerupActivateBomb,
            PowerupMatchBomb,
            PowerupStartBomb,
            PowerupActivateFire,
            PowerupMatchFire,
            PowerupStartFire,
            PowerupMoveFire,
            PowerupActivateRainbow,
            PowerupMatchRainbow,
            PowerupStartRainbow,
            // target sight
            SightMove,
            //level results
            LevelWinAnimation,
            LevelLose,
            LoseHeart,
            //Common UI
            ShowWindow,
            // daily bonus
            DailyBonusOpen,
            DailyBonusOpenX2,
            DailyBonusBackground,
            //Own Notification
            Notification,
            //Apply Reward
            RewardOpenView,
            RewardGetItem,
            RewardGetItemCoin,
            //WinPopup
            WinBeatFriend,
            WinNewScore,
            WinAfterLose,
            //Lottery
            LotteryBackground,
            LotteryMix,
            LotteryBoxJump,
            LotteryOpenSuperPrize,
            LotteryOpenPrize,
        }
        //----------------------------------------------------------------------------------------------------
        
        private readonly System.Random _rnd = new System.Random();
        
        /// <summary>
        /// The effect pool. Every effect plays on whichever of these sources is idle at the time of
        /// the request, so the array length caps how many effects can sound at once. A request made
        /// while every source is busy is dropped.
        /// </summary>
        [SerializeField]
        private AudioSource[] _soundAudioSource;
        /// <summary>
        /// Music sources used as a ring. The outgoing track fades out on one index while the next
        /// track fades in on the following one. With two sources, indices 0 and 1 alternate.
        /// </summary>
        [SerializeField]
        private AudioSource[] _musicAudioSource;
        /// <summary>
        /// Copy of _musicAudioSource.Length cached by Initialize. It is 0 until then, which makes
        /// ApplyMusic skip every source.
        /// </summary>
        private int _musicSourceLength;
        /// <summary>
        /// Index of the music source that holds, or is about to receive, the current track. It
        /// starts at 0, so the first track plays on source 0.
        /// </summary>
        private int _activeMusicSource;
        /// <summary>
        /// Index of the source faded out by the last crossfade, or -1 before any crossfade has
        /// happened. FadeComplete does nothing but log while this is out of range.
        /// </summary>
        private int _fadeMusicSource = -1;
        /// <summary>
        /// The clip last passed to StartMusicMix. SourceAmplify starts this clip on the active
        /// source.
        /// </summary>
        private AudioClip _activeClip;

        /// <summary>
        /// Seconds used for music crossfades, and the upper bound for the ducking fades in
        /// FadeMusicWhileClipPlaying.
        /// </summary>
        private const float FadeTime = 1f;
        
        /// <summary>
        /// Kept so Dispose can remove the change callback that SetSettings registered.
        /// </summary>
        private PlayerSettingsComponent _playerSettingsComponent;
        
        //-------------- UI & Effects -------------
        [Header("UI & Effects")]
        [SerializeField] private AudioClip _tapButtonClip;
        [SerializeField] private AudioClip _tapPlanetClip;
        [SerializeField] private AudioClip _tapLevelClip;
        [SerializeField] private AudioClip _resultPointCountingClip;
        [SerializeField] private AudioClip _resultStarOneOpenClip;
        [SerializeField] private AudioClip _resultStarTwoOpenClip;
        [SerializeField] private AudioClip _resultStarThreeOpenClip;
        [SerializeField] private AudioClip _popupOpenClip;
        [SerializeField] private AudioClip _popupCloseClip;
        [SerializeField] private AudioClip _popupLevelStartClip;
        //-------------- Purchases -------------
        [Header("Purchases")]
        [SerializeField] private AudioClip _purchaseMadeClip;
        [SerializeField] private AudioClip _storeOpenClip;
        [SerializeField] private AudioClip _refillEnergyClip;
        //-------------- Boys and Dogs -------------
        [Header("Boys and Dogs ")]
        [SerializeField] private AudioClip _boySadClip;
        [SerializeField] private AudioClip _boyHappyClip;
        [SerializeField] private AudioClip _dogBreatheClip;
        //-------------- Game -------------
        [Header("Game")]
        [SerializeField] private AudioClip[] _matchClipX1;
        /// <summary>
        /// The array fields in this group hold interchangeable variants. GetClipByType picks one at
        /// random unless a clipArrayId is given, so each array needs at least one clip for a random
        /// pick to index successfully.
        /// </summary>
        [SerializeField] private AudioClip[] _matchClipX3;
        [SerializeField] private AudioClip[] _matchClipX5;
        [SerializeField] private AudioClip[] _blowupClipX1;
        [SerializeField] private AudioClip[] _blowupClipX3;
        [SerializeField] private AudioClip[] _blowupClipX5;
        [SerializeField] private AudioClip[] _destroyClipX1;
        [SerializeField] private AudioClip[] _destroyClipX3;
        [SerializeField] private AudioClip[] _destroyClipX5;
        [SerializeField] private AudioClip _burnClipX1;
        [SerializeField] private AudioClip _burnClipX3;
        [SerializeField] private AudioClip _burnClipX5;
        [SerializeField] private AudioClip _noMatchClip;
        [SerializeField] private AudioClip _swapBirdsClip;
        [SerializeField] private AudioClip[] _brakeBirdCageClip;
        [SerializeField] private AudioClip _freeBirdNestClip;
        [SerializeField] private AudioClip[] _saveAnimalClip;
        [SerializeField] private AudioClip[] _birdShotClip;
        //-------------- Game (obstacles) -------------
        [Header("Game obstacles")]
        [SerializeField] private AudioClip _iceCrackClip;
        [SerializeField] private AudioClip _zombieEatClip;
        [SerializeField] private AudioClip _tornadoSwallowClip;
        [SerializeField] private AudioClip _tornadoBlowupCrackClip;
        [SerializeField] private AudioClip _electricBirdClip;
        [SerializeField] private AudioClip _sarcophagusOpen;
        [SerializeField] private AudioClip _sarcophagusClose;
        [SerializeField] private AudioClip[] _sarcophagusBreak;
        //-------------- Game (boss) -------------
        [Header("Game Boss")]
        [SerializeField] private AudioClip _bossLoseHPClip;
        [SerializeField] private AudioClip _bossGenerateBirdsClip;
        //-------------- Game (collectors) -------------
        [Header("Game Collectors")]
        [SerializeField] private AudioClip[] _birdCollectorLocation1Clip;
        [SerializeField] private AudioClip[] _birdCollectorLocation2Clip;
        [SerializeField] private AudioClip[] _birdCollectorLocation3Clip;
        [SerializeField] private AudioClip[] _birdCollectorLocation4Clip;
        [SerializeField] private AudioClip[] _birdCollectorLocation5Clip;
        [SerializeField] private AudioClip[] _birdCollectorLocation6Clip;
        [SerializeField] private AudioClip[] _birdCollectorLocation7Clip;
        //-------------- Game (powerups) -------------
        [Header("Game powerup")]
        [SerializeField] private AudioClip _powerupSetClip;
        [SerializeField] private AudioClip _rainbowActiveClip;
        [SerializeField] private AudioClip _rainbowMatchClip;
        [SerializeField] private AudioClip _rainbowStartClip;
        [SerializeField] private AudioClip _bombActiveClip;
        [SerializeField] private AudioClip _bombMatchClip;
        [SerializeField] private AudioClip _bombStartClip;
        [SerializeField] private AudioClip _fireActiveClip;
        [SerializeField] private AudioClip _fireMatchClip;
        [SerializeField] private AudioClip _fireStartClip;
        [SerializeField] private AudioClip _fireMoveClip;
        //target sight
        [Header("target sight")]
        [SerializeField] private AudioClip _sightMoveClip;
        //level results
        [Header("level results")]
        [SerializeField] private AudioClip _levelWinAnimationClip;
        [SerializeField] private AudioClip _levelLoseClip;
        [SerializeField] private AudioClip _loseHeartClip;
        // Common UI
        [Header("Common UI")]
        [SerializeField] private AudioClip _ShowWindow;
        //daily bonus
        [Header("daily bonus")]
        [SerializeField] private AudioClip _dailyBonusOpen;
        [SerializeField] private AudioClip _dailyBonusOpenX2;
        [SerializeField] private AudioClip _dailyBonusBackground;
        //OwnNotification
        [Header("OwnNotification")]
        [SerializeField] private AudioClip _Notification;
        //ApplyReward
        [Header("ApplyReward")]
        [SerializeField] private AudioClip _RewardOpenView;
        [SerializeField] private AudioClip _RewardGetItem;
        /// <summary>
        /// Coin variants are always picked at random, because RewardGetItemCoin ignores
        /// clipArrayId.
        /// </summary>
        [SerializeField] private AudioClip[] _rewardCoins;
        //WinPopup
        [Header("WinPopup")]
        [SerializeField] private AudioClip _WinBeatFriend;
        [SerializeField] private AudioClip _WinNewScore;
        [SerializeField] private AudioClip _WinAfterLose;
        //Lottery
        [Header("Lottery")]
        [SerializeField] private AudioClip _LotteryBackground;
        [SerializeField] private AudioClip _LotteryMix;
        [SerializeField] private AudioClip[] _LotteryBoxJump;
        [SerializeField] private AudioClip _LotteryOpenSuperPrize;
        [SerializeField] private AudioClip _LotteryOpenPrize;

        /// <summary>
        /// Ducking coroutine started by PlayEffectRndPitchWithFade. While it is non-null, music is
        /// being lowered, held or restored, and further requests do not start a second one.
        /// </summary>
        private Coroutine _fadeMusicCoroutine;
        /// <summary>
        /// The FadeAudioSource step currently running inside the ducking coroutine. It is kept so
        /// ResetMusicFade can stop it on its own, because stopping the outer coroutine does not
        /// stop a coroutine that was started separately with StartCoroutine.
        /// </summary>
        private Coroutine _fadeAudioSourceCoroutine;

        /// <summary>
        /// Pool size cached by Initialize. PlayEffect and ApplySound loop only this far, so both
        /// act on no source before Initialize runs.
        /// </summary>
        private int _soundAudioSourceLength;
        private Melteria.Logger.Logic.LogProvider.CustomLogProvider _logger;

        /// <summary>
        /// Whether sound was audible when PauseAudio muted everything, so resuming restores the
        /// player's choice instead of unmuting unconditionally.
        /// </summary>
        private bool _storedSoundState;
        /// <summary>
        /// Whether music was audible when PauseAudio muted everything. Resuming reapplies this
        /// value.
        /// </summary>
        private bool _storedMusicState;
        /// <summary>
        /// Lets PauseAudio ignore a repeated call with the same value. Without it, a second pause
        /// would capture the already-muted state, and the later resume would leave everything
        /// muted.
        /// </summary>
        private bool _isPaused;

        /// <summary>
        /// Subscribes to rewarded-video and interstitial visibility events so audio is muted while
        /// either ad is shown. OnDisable removes the same two handlers, keeping the subscriptions
        /// tied to the enabled state.
        /// </summary>
        private void OnEnable()
        {
            GEvents.AddListener<GE_RewardVideo.RewardVideoStateChange>(OnChangeStateShowAdsReward);
            GEvents.AddListener<GE_InterstitialAds.InterstitialVisibilityChange>(InterstitialVisibilityChange);
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<GE_RewardVideo.RewardVideoStateChange>(OnChangeStateShowAdsReward);
            GEvents.RemoveListener<GE_InterstitialAds.InterstitialVisibilityChange>(InterstitialVisibilityChange);
        }

        /// <summary>
        /// Caches both pool sizes and the logger. Until this runs, both lengths are 0, so
        /// PlayEffect finds no free source and the mute loops touch nothing. PlayMusic also logs
        /// through _logger, which is set only here, so this must run before any music is played.
        /// </summary>
        public void Initialize()
        {
            this._musicSourceLength = _musicAudioSource.Length;
            this._soundAudioSourceLength = _soundAudioSource.Length;

            this._logger =  BubbleBirds5.Logger.LoggerController.Instance.Logger;
        }

        /// <summary>
        /// Fire-and-forget: the source index is discarded, so an effect played this way cannot be
        /// stopped early. clipArrayId matters only for types backed by an array.
        /// </summary>
        public void PlayEffect(ClipType type, float volumeScale = 1f, float pitchValue = 1f, int clipArrayId = -1)
        {
            PlayEffect(GetClipByType(type, clipArrayId), volumeScale, pitchValue);
        }

        /// <summary>
        /// Pitch is 0.8 plus a tenth for each step of _rnd.Next(rndPitchBounds). With the default
        /// bound of 4, the draw is 0 to 3, giving pitch 0.8, 0.9, 1.0 or 1.1. A bound of 0 or 1
        /// always gives 0.8, and a negative bound makes Random.Next throw. Returns the source
        /// index, or -1 when nothing played.
        /// </summary>
        public int PlayEffectRndPitch(ClipType type, float volumeScale = 1f, int rndPitchBounds = 4, int clipArrayId = -1)
        {
            return PlayEffect(GetClipByType(type, clipArrayId), volumeScale, 0.8f + _rnd.Next(rndPitchBounds) / 10f, false);
        }

        /// <summary>
        /// Plays the effect like PlayEffectRndPitch and ducks the active music for the clip's
        /// length. If a ducking pass is already running, only the sound plays, so overlapping calls
        /// do not stack fades. The clip is dereferenced for its length, so the type must resolve to
        /// a clip that is not null.
        /// </summary>
        public void PlayEffectRndPitchWithFade(ClipType type, float volumeScale = 1f, int rndPitchBounds = 4, int clipArrayId = -1)
        {
            var clip = GetClipByType(type, clipArrayId);

            PlayEffect(clip, volumeScale, 0.8f + _rnd.Next(rndPitchBounds) / 10f, false);
            if (_fadeMusicCoroutine == null)
            {
                _fadeMusicCoroutine = StartCoroutine(FadeMusicWhileClipPlaying(clip.length));
            }
        }

        /// <summary>
        /// Returns the index of the looping source, or -1 if the clip is null or no source is free.
        /// A looping source never becomes idle on its own, so the caller must keep this index and
        /// pass it to StopEffect, or the slot stays out of the pool.
        /// </summary>
        public int PlayEffectInLoop(ClipType type, float volumeScale = 1f, float pitchValue = 1f)
        {
            return PlayEffect(GetClipByType(type), volumeScale, pitchValue, true);
        }

        /// <summary>
        /// Uses the same lookup as playback without an index. For array-backed types, it reports
        /// the length of one randomly chosen variant, which may not be the variant a later
        /// PlayEffect call picks.
        /// </summary>
        public float GetClipLength(ClipType type)
        {
            var clip = GetClipByType(type);

            return clip != null ? clip.length: 0f;
        }

        /// <summary>
        /// Scans the pool from index 0 for the first source that is not playing. With three sources
        /// where 0 and 1 are busy, the clip goes to source 2, and 2 is returned. A null clip or a
        /// fully busy pool returns -1 and plays nothing.
        /// </summary>
        private int PlayEffect(AudioClip clip, float volumeScale = 1f, float pitchValue = 1f, bool playInLoop = false)
        {
            var result = -1;
            if (clip != null)
            {
                for (var i = 0; i < this._soundAudioSourceLength; i++)
                {
                    // A muted source that is still playing counts as busy, since mute does not
                    // stop playback.
                    if (_soundAudioSource[i].isPlaying == false)
                    {
                        result = i;
                        break;
                    }
                }

                if (result != -1)
                {
                    // All four settings are written on every play because a source keeps what the
                    // previous effect left. For example, loop=true left over from a stopped
                    // looping effect would otherwise repeat a one-shot.
                    _soundAudioSource[result].volume = volumeScale;
                    _soundAudioSource[result].pitch = pitchValue;
                    _soundAudioSource[result].loop = playInLoop;
                    _soundAudioSource[result].clip = clip;
                    _soundAudioSource[result].Play();
                }
            }

            return result;
        }

        /// <summary>
        /// sourceId must be a valid pool index, so the caller has to filter out the -1 returned
        /// when nothing played. If the original effect already ended and another effect reused that
        /// slot, the other effect is stopped instead. Stopping an idle source is skipped.
        /// </summary>
        public void StopEffect(int sourceId)
        {
            if (_soundAudioSource[sourceId].isPlaying)
            {
                _soundAudioSource[sourceId].Stop();
            }
        }

        /// <summary>
        /// Mutes while an interstitial is shown and restores the stored states when it is hidden.
        /// </summary>
        private void InterstitialVisibilityChange(GE_InterstitialAds.InterstitialVisibilityChange eventData)
        {
            PauseAudio(eventData.IsShowed);
        }

        /// <summary>
        /// Rewarded video uses the same PauseAudio path. The two ad events and application focus
        /// share one paused flag, so whichever first reports "not shown" or "focused" resumes
        /// audio.
        /// </summary>
        private void OnChangeStateShowAdsReward(GE_RewardVideo.RewardVideoStateChange data)
        {
            PauseAudio(data.IsShowed);
        }

        /// <summary>
        /// For single-clip types, index is ignored. For array-backed types, -1 picks a variant
        /// uniformly at random with _rnd, and any other value is used directly as an array index,
        /// so it must be in range.
        /// </summary>
        private AudioClip GetClipByType (ClipType type, int index = -1){
            switch (type) {
                // UI & Effects
                case ClipType.TapButton:
                    return _tapButtonClip;
                case ClipType.TapPlanet:
                    return _tapPlanetClip;
                case ClipType.TapLevel:
                    return _tapLevelClip;
                case ClipType.PointsCounting:
                    return _resultPointCountingClip;
                case ClipType.OpenOneStar:
                    return _resultStarOneOpenClip;
                case ClipType.OpenTwoStars:
                    return _resultStarTwoOpenClip;
                case ClipType.OpenThreeStars:
                    return _resultStarThreeOpenClip;
                case ClipType.PopupOpen:
                    return _popupOpenClip;
                case ClipType.PopupClose:
                    return _popupCloseClip;
                case ClipType.PopupLevelStart:
                    return _popupLevelStartClip;
                    // Purchases
                case ClipType.PurchaseMade:
                    return _purchaseMadeClip;
                case ClipType.StoreOpen:
                    return _storeOpenClip;
                case ClipType.RefillEnergy:
                    return _refillEnergyClip;
                    // Boys and Dogs
                case ClipType.BoySad:
                    return _boySadClip;
                case ClipType.BoyHappy:
                    return _boyHappyClip;
                case ClipType.DogBreathe:
                    return _dogBreatheClip;
                    // Game
                case ClipType.MatchX1:
                    // With a three-clip array, -1 draws 0, 1 or 2 with equal chance. Passing 1
                    // always returns the second clip.
                    if (index == -1)
                        return _matchClipX1[_rnd.Next(_matchClipX1.Length)];
                    else
                        return _matchClipX1[index];
                case ClipType.MatchX3:
                    if (index == -1)
                        return _matchClipX3[_rnd.Next(_matchClipX3.Length)];
                    else
                        return _matchClipX3[index];
                case ClipType.MatchX5:
                    if (index == -1)
                        return _matchClipX5[_rnd.Next(_matchClipX5.Length)];
                    else
                        return _matchClipX5[index];
                case ClipType.BlowupX1:
                    if (index == -1)
                        return _blowupClipX1[_rnd.Next(_blowupClipX1.Length)];
                    else
                        return _blowupClipX1[index];
                case ClipType.BlowupX3:
                    if (index == -1)
                        return _blowupClipX3[_rnd.Next(_blowupClipX3.Length)];
                    else
                        return _blowupClipX3[index];
                case ClipType.BlowupX5:
                    if (index == -1)
                        return _blowupClipX5[_rnd.Next(_blowupClipX5.Length)];
                    else
                        return _blowupClipX5[index];
                case ClipType.DestroyX1:
                    if (index == -1)
                        return _destroyClipX1[_rnd.Next(_destroyClipX1.Length)];
                    else
                        return _destroyClipX1[index];
                case ClipType.DestroyX3:
                    if (index == -1)
                        return _destroyClipX3[_rnd.Next(_destroyClipX3.Length)];
                    else
                        return _destroyClipX3[index];
                case ClipType.DestroyX5:
                    if (index == -1)
                        return _destroyClipX5[_rnd.Next(_destroyClipX5.Length)];
                    else
                        return _destroyClipX5[index];
                case ClipType.BurnX1:
                    return _burnClipX1;
                case ClipType.BurnX3:
                    return _burnClipX3;
                case ClipType.BurnX5:
                    return _burnClipX5;
                case ClipType.NoMatch:
                    return _noMatchClip;
                case ClipType.SwapBirds:
                    return _swapBirdsClip;
                case ClipType.BrakeCage:
                    if (index == -1)
                        return _brakeBirdCageClip[_rnd.Next(_brakeBirdCageClip.Length)];
                    else
                        return _brakeBirdCageClip[index];
                case ClipType.NestFree:
                    return _freeBirdNestClip;
                case ClipType.SaveAnimal:
                    if (index == -1)
                        return _saveAnimalClip[_rnd.Next(_saveAnimalClip.Length)];
                    else
                        return _saveAnimalClip[index];
                case ClipType.BirdShot:
                    if (index == -1)
                        return _birdShotClip[_rnd.Next(_birdShotClip.Length)];
                    else
                        return _birdShotClip[index];
                    // Game (obstacles)
                case ClipType.IceCrack:
                    return _iceCrackClip;
                case ClipType.ZombieEat:
                    return _zombieEatClip;
		        // TornadoHit returns the field named for swallowing, and TornadoDisappear returns
		        // the one named for the blow-up crack.
		        case ClipType.TornadoHit:
                    return _tornadoSwallowClip;
                case ClipType.TornadoDisappear:
                    return _tornadoBlowupCrackClip;
                case ClipType.ElectricBird:
                    return _electricBirdClip;
                case ClipType.SarcophagusOpen:
                    return _sarcophagusOpen;
                case ClipType.SarcophagusClose:
                    return _sarcophagusClose;
                case ClipType.SarcophagusBreak:
                    if (index == -1)
                        return _sarcophagusBreak[_rnd.Next(_sarcophagusBreak.Length)];
                    else
                        return _sarcophagusBreak[index];
                    // Game (Boss)
                case ClipType.BossLoseHp:
                    return _bossLoseHPClip;
                case ClipType.BossGenerateBirds:
                    return _bossGenerateBirdsClip;
                    // Game (collectors)
                case ClipType.BirdCollectLocation1:
                    if (index == -1)
                        return _birdCollectorLocation1Clip[_rnd.Next(_birdCollectorLocation1Clip.Length)];
                    else
                        return _birdCollectorLocation1Clip[index];
                case ClipType.BirdCollectLocation2:
                    if (index == -1)
                        return _birdCollectorLocation2Clip[_rnd.Next(_birdCollectorLocation2Clip.Length)];
                    else
                        return _birdCollectorLocation2Clip[index];
                case ClipType.BirdCollectLocation3:
                    if (index == -1)
                        return _birdCollectorLocation3Clip[_rnd.Next(_birdCollectorLocation3Clip.Length)];
                    else
                        return _birdCollectorLocation3Clip[index];
                case ClipType.BirdCollectLocation4:
                    if (index == -1)
                        return _birdCollectorLocation4Clip[_rnd.Next(_birdCollectorLocation4Clip.Length)];
                    else
                        return _birdCollectorLocation4Clip[index];
                case ClipType.BirdCollectLocation5:
                    if (index == -1)
                        return _birdCollectorLocation5Clip[_rnd.Next(_birdCollectorLocation5Clip.Length)];
                    else
                        return _birdCollectorLocation5Clip[index];
                case ClipType.BirdCollectLocation6:
                    if (index == -1)
                        return _birdCollectorLocation6Clip[_rnd.Next(_birdCollectorLocation6Clip.Length)];
                    else
                        return _birdCollectorLocation6Clip[index];
                case ClipType.BirdCollectLocation7:
                    if (index == -1)
                        return _birdCollectorLocation7Clip[_rnd.Next(_birdCollectorLocation7Clip.Length)];
                    else
                        return _birdCollectorLocation7Clip[index];
                    // Game (powerups)
                case ClipType.PowerupSet:
                    return _powerupSetClip;
                case ClipType.PowerupActivateBomb:
                    return _bombActiveClip;
                case ClipType.PowerupMatchBomb:
                    return _bombMatchClip;
                case ClipType.PowerupStartBomb:
                    return _bombStartClip;
                case ClipType.PowerupActivateFire:
                    return _fireActiveClip;
                case ClipType.PowerupMatchFire:
                    return _fireMatchClip;
                case ClipType.PowerupStartFire:
                    return _fireStartClip;
                case ClipType.PowerupMoveFire:
                    return _fireMoveClip;
                case ClipType.PowerupActivateRainbow:
                    return _rainbowActiveClip;
                case ClipType.PowerupMatchRainbow:
                    return _rainbowMatchClip;
                case ClipType.PowerupStartRainbow:
                    return _rainbowStartClip;
                    // target sight
                case ClipType.SightMove:
                    return _sightMoveClip;
                    // level results
                case ClipType.LevelWinAnimation:
                    return _levelWinAnimationClip;
                case ClipType.LevelLose:
                    return _levelLoseClip;
                case ClipType.LoseHeart:
                    return _loseHeartClip;
                case ClipType.ShowWindow:
                    return _ShowWindow;
                case ClipType.DailyBonusOpen:
                    return _dailyBonusOpen;
                case ClipType.DailyBonusOpenX2:
                    return _dailyBonusOpenX2;
                case ClipType.DailyBonusBackground:
                    return _dailyBonusBackground;
                case ClipType.Notification:
                    return _Notification;
                case ClipType.RewardOpenView:
                    return _RewardOpenView;
                case ClipType.RewardGetItem:
                    return _RewardGetItem;
                case ClipType.RewardGetItemCoin:
                    // Random.Range with int arguments excludes the upper bound, so every index
                    // from 0 to Length-1 can be drawn.
                    return _rewardCoins[UnityEngine.Random.Range(0, _rewardCoins.Length)];
                case ClipType.WinBeatFriend:
                    return _WinBeatFriend;
                case ClipType.WinNewScore:
                    return _WinNewScore;
                case ClipType.WinAfterLose:
                    return _WinAfterLose;
                case ClipType.LotteryBackground:
                    return _LotteryBackground;
                case ClipType.LotteryMix:
                    return _LotteryMix;
                case ClipType.LotteryBoxJump:
                    if (index == -1)
                        return _LotteryBoxJump[_rnd.Next(_LotteryBoxJump.Length)];
                    else
                        return _LotteryBoxJump[index];
                case ClipType.LotteryOpenSuperPrize:
                    return _LotteryOpenSuperPrize;
                case ClipType.LotteryOpenPrize:
                    return _LotteryOpenPrize;
                // Reached only by None or an undeclared value, because every other enum member has
                // a case above.
                default:
                    return null;
            }
        }
        #region
        
        /// <summary>
        /// A null clip is ignored and leaves the current music untouched. Otherwise, StartMusicMix
        /// decides whether to crossfade or keep the track that is already playing.
        /// </summary>
        public void PlayMusic (AudioClip clip){
            if (clip == null)
            {
                return;
            }

            _logger.LogFormat(this, "PlayMusic({0}), _activeMusicSource = {1}, _fadeMusicSource = {2}", clip.name, _activeMusicSource, _fadeMusicSource);
            StartMusicMix(clip);
        }

        /// <summary>
        /// Resolves the type without an index, so an array-backed type plays a random variant, and
        /// None does nothing.
        /// </summary>
        public void PlayMusic (AudioManager.ClipType type){
            PlayMusic (GetClipByType (type));
        }
        #endregion

        /// <summary>
        /// Registers for later setting changes, then applies the stored "music" and "sound" values
        /// if they exist. A missing key leaves those sources as they are. Values are cast to bool,
        /// so they must be stored as bool. The apply loops use the cached lengths, so Initialize
        /// must already have run for these values to reach the sources.
        /// </summary>
        public void SetSettings(PlayerSettingsComponent playerSettings)
        {
            _playerSettingsComponent = playerSettings;
            _playerSettingsComponent.AddPropertyChangeAction(PlayerSettingsOnPropertyChanged);

            if (_playerSettingsComponent.Contains("music"))
            {
                ApplyMusic((bool) _playerSettingsComponent.GetPlayerSettings("music"));
            }

            if (_playerSettingsComponent.Contains("sound"))
            {
                ApplySound((bool) _playerSettingsComponent.GetPlayerSettings("sound"));
            }
        }

        /// <summary>
        /// true mutes the music sources, the effect pool and NGUI's sound volume. false unmutes all
        /// of them regardless of the player's settings, unlike the resume path in PauseAudio, which
        /// restores the stored states.
        /// </summary>
        public void SetMuteFlag(bool flag)
        {
            ApplyMusic(!flag);
            ApplySound(!flag);
        }
        
        /// <summary>
        /// Crossfade step. With changeSource, the active source becomes the fade source and the
        /// active index moves one step around the ring. The old source fades to 0 over FadeTime
        /// with DOTween, and then FadeComplete stops it and clears it. A source already at volume 0
        /// is stopped at once, because a fade from 0 to 0 has nothing to do.
        /// </summary>
        public void SourceFade(bool playAmplify = false, bool changeSource = true)
        {
            // With nothing playing there is nothing to fade out. The fade is skipped, but
            // playAmplify below still starts the new clip.
            if (_musicAudioSource == null || 
                _activeMusicSource == -1 || 
                (_fadeMusicSource != -1 && _musicAudioSource[_fadeMusicSource] == null) ||
                _musicAudioSource[_activeMusicSource] == null ||
                !_musicAudioSource[_activeMusicSource].isPlaying)
            {
            }
            else
            {
                // Stops any ducking pass first. Otherwise its restore step would later re-read
                // _activeMusicSource and force the incoming source from 0 to 1 on top of its own
                // fade-in.
                ResetMusicFade();
            
                if (changeSource)
                {
                    _fadeMusicSource = _activeMusicSource;
                    // Wraps to 0 after the last source. With two sources, 1 becomes 0, and with
                    // three, 2 becomes 0.
                    _activeMusicSource = _fadeMusicSource + 1 >= _musicSourceLength ? 0 : _fadeMusicSource + 1;
                
                    if (_musicAudioSource[_fadeMusicSource].isPlaying)
                    {
                        if (_musicAudioSource[_fadeMusicSource].volume > 0)
                        {
                            _musicAudioSource[_fadeMusicSource].DOFade(0, FadeTime).OnComplete(FadeComplete);
                        }
                        else
                        {
                            FadeComplete();
                        }
                    }
                }
                else
                {
                    // Without changeSource, the active source itself is faded, and the active
                    // index does not move.
                    if (_musicAudioSource[_activeMusicSource].isPlaying)
                    {
                        if (_musicAudioSource[_activeMusicSource].volume > 0)
                        {
                            _musicAudioSource[_activeMusicSource].DOFade(0, FadeTime).OnComplete(FadeComplete);
                        }
                        else
                        {
                            FadeComplete();
                        }
                    }
                }
            }

            // Runs even when the fade was skipped. This is how the very first track starts on
            // source 0.
            if (playAmplify)
            {
                SourceAmplify();
            }
        }

        /// <summary>
        /// Returns the last clip handed to StartMusicMix. A repeated request for the track already
        /// playing leaves it unchanged, and it is not cleared when music fades out.
        /// </summary>
        public AudioClip GetActiveClip()
        {
            return _activeClip;
        }

        /// <summary>
        /// Reacts only to "music" and "sound" and ignores other property names. The new value is
        /// cast to bool.
        /// </summary>
        private void PlayerSettingsOnPropertyChanged(IProfileComponent profileComponent, string propertyName, object propertyValue)
        {
            if (propertyName == "music")
            {
                ApplyMusic((bool) propertyValue);
            }
            else if (propertyName == "sound")
            {
                ApplySound((bool) propertyValue);
            }
        }

        /// <summary>
        /// false mutes every pooled effect source and sets NGUI's sound volume to 0, and true
        /// reverses both. Muted sources keep playing silently, so they still occupy pool slots.
        /// </summary>
        private void ApplySound(bool state)
        {
            for (var i = 0; i < _soundAudioSourceLength; i++)
            {
                if (_soundAudioSource != null)
                {
                    _soundAudioSource[i].mute = state == false;
                }
            }

            // NGUI keeps its own sound volume, which is switched between 1 and 0 together with the
            // pool.
            NGUITools.soundVolume= state ? 1 : 0;
        }

        /// <summary>
        /// Mutes or unmutes each assigned music source and skips null slots. Muting neither stops
        /// nor pauses a track, so a muted track keeps running and crossfades continue underneath.
        /// </summary>
        private void ApplyMusic(bool state)
        {
            for (var i = 0; i < _musicSourceLength; i++)
            {
                if (_musicAudioSource[i] != null)
                {
                    _logger.LogFormat(this, "ApplyMusic, _musicAudioSource[{0}].mute = {1}", i, !state);
                    _musicAudioSource[i].mute = state == false;
                }
            }
        }

        /// <summary>
        /// Ducking timeline. fadeTime = min(FadeTime, length/2) and delay = max(fadeTime, length -
        /// fadeTime). For a 3 s clip: fade down over 1 s, wait 2 s, fade up over 1 s, so music is
        /// back to full at 4 s. For a 1 s clip: 0.5 s down, 0.5 s wait, 0.5 s up. Both fades run
        /// between absolute volumes 1 and 0, not from the source's previous level.
        /// </summary>
        private IEnumerator FadeMusicWhileClipPlaying(float clipLength)
        {
            var fadeTime = Mathf.Min(FadeTime, clipLength / 2);
            var delay = Mathf.Max(fadeTime, clipLength - fadeTime);
            
            _fadeAudioSourceCoroutine = StartCoroutine(FadeAudioSource(_musicAudioSource[_activeMusicSource], 1, 0, fadeTime));
            yield return _fadeAudioSourceCoroutine;
            
            yield return new WaitForSeconds(delay);
            
            _fadeAudioSourceCoroutine = StartCoroutine(FadeAudioSource(_musicAudioSource[_activeMusicSource], 0, 1, fadeTime));
            yield return _fadeAudioSourceCoroutine;

            // Cleared at the end so the next PlayEffectRndPitchWithFade call can start a new
            // ducking pass.
            _fadeMusicCoroutine = null;
        }

        /// <summary>
        /// Stops the outer ducking coroutine and its current inner fade separately, since they run
        /// independently. Volumes stay wherever the interrupted fade left them.
        /// </summary>
        private void ResetMusicFade()
        {
            if (_fadeMusicCoroutine != null)
            {
                _logger.LogFormat(this, "ResetMusicFade StopCoroutine(_fadeMusicCoroutine)");
                StopCoroutine(_fadeMusicCoroutine);
                _fadeMusicCoroutine = null;
            }
            
            if (_fadeAudioSourceCoroutine != null)
            {
                _logger.LogFormat(this, "ResetMusicFade StopCoroutine(_fadeAudioSourceCoroutine)");
                StopCoroutine(_fadeAudioSourceCoroutine);
                _fadeAudioSourceCoroutine = null;
            }
        }
        
        /// <summary>
        /// Linear fade by frame. The volume snaps to from, and each frame the timer advances by
        /// Time.deltaTime and the volume becomes Lerp(from, to, timer/time). Fading 1→0 over 1 s
        /// with 0.25 s frames gives 0.75, 0.5, 0.25 and 0. Mathf.Lerp clamps t, so an overshooting
        /// last frame stays in range. Time.deltaTime is scaled time, so a zero timeScale halts the
        /// fade. A source without a clip is logged and left untouched.
        /// </summary>
        private IEnumerator FadeAudioSource(AudioSource audioSource, float from, float to, float time)
        {
            if (audioSource == null || audioSource.clip == null)
            {
                _logger.LogFormat(this, "Error FadeAudioSource");
                yield break;
            }
            
            _logger.LogFormat(this, "FadeAudioSource {0}", audioSource.clip.name);
            
            var timer = 0f;
            audioSource.volume = @from;

            while (timer < time)
            {
                timer += Time.deltaTime;
                audioSource.volume = Mathf.Lerp(@from, to, timer / time);
                yield return null;
            }

            // Lands exactly on the target even if the last frame's step did not.
            audioSource.volume = @to;
            // Clears the shared field so a later ResetMusicFade finds nothing to stop.
            _fadeAudioSourceCoroutine = null;
        }

        /// <summary>
        /// Starts _activeClip from the beginning on the active source, looping, at volume 0, and
        /// DOTween fades it to 1 over FadeTime. This overlaps the outgoing source's fade-out begun
        /// in SourceFade. Does nothing if no clip was ever requested.
        /// </summary>
        private void SourceAmplify()
        {
            if (_activeClip == null)
            {
                return;
            }
            
            _musicAudioSource[_activeMusicSource].clip = _activeClip;
            _musicAudioSource[_activeMusicSource].loop = true;
            _musicAudioSource[_activeMusicSource].volume = 0;
            _musicAudioSource[_activeMusicSource].Play();
            
            _musicAudioSource[_activeMusicSource].DOFade(1, FadeTime);
        }

        /// <summary>
        /// Runs as the DOTween completion callback or directly when the volume is already 0. It
        /// silences and stops the source at _fadeMusicSource and detaches its clip, so when the
        /// ring returns to that index, StartMusicMix sees no clip there. An out-of-range index,
        /// such as the initial -1, is logged and ignored.
        /// </summary>
        private void FadeComplete()
        {
            if (_fadeMusicSource < 0 || _fadeMusicSource >= _musicAudioSource.Length)
            {
                Debug.LogError("Error fade music num: " + _fadeMusicSource);
                return;
            }
            
            _musicAudioSource[_fadeMusicSource].volume = 0;
            _musicAudioSource[_fadeMusicSource].Stop();
            _musicAudioSource[_fadeMusicSource].clip = null;
        }

        /// <summary>
        /// The same-track check compares clip names on the active source and requires that source
        /// to be playing. A repeated request for the current track leaves it uninterrupted, while a
        /// stopped track or a different name triggers a full crossfade. Two distinct clips with the
        /// same name count as the same track.
        /// </summary>
        private void StartMusicMix(AudioClip clip)
        {
            if (_musicAudioSource[_activeMusicSource].clip != null &&
                clip.name == _musicAudioSource[_activeMusicSource].clip.name &&
                _musicAudioSource[_activeMusicSource].isPlaying)
            {
                return;
            }

            _activeClip = clip;
            SourceFade(true);
        }

        /// <summary>
        /// Removes the settings callback so the settings component no longer calls into this
        /// object, then runs the base disposal.
        /// </summary>
        public override void Dispose()
        {
            if (_playerSettingsComponent != null)
            {
                _playerSettingsComponent.RemovePropertyChangeAction(PlayerSettingsOnPropertyChanged);
            }
            
            base.Dispose();
        }
        
        /// <summary>
        /// Unity calls this when focus changes. Losing focus mutes everything, and regaining it
        /// restores the stored states.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            PauseAudio(!focus);
        }
        
        /// <summary>
        /// On pause, audibility is read from source 0 of each array as representative, so both
        /// arrays need at least one element. Everything is then muted. On resume, the stored states
        /// are reapplied. For example, with music on and sound off, both are muted, and resuming
        /// unmutes only music. Audio is muted rather than paused, so playback keeps advancing.
        /// </summary>
        private void PauseAudio(bool pause)
        {
            if (_isPaused == pause)
            {
                return;
            }

            _isPaused = pause;
            
            if (pause)
            {
                _storedMusicState = !_musicAudioSource[0].mute;
                _storedSoundState = !_soundAudioSource[0].mute;
                SetMuteFlag(true);
            }
            else
            {
                ApplyMusic(_storedMusicState);
                ApplySound(_storedSoundState);
            }
        }
    }
}
