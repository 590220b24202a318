/*
 * Turns gameplay events into sound effects and starts location music through the shared
 * AudioManager. InitManager waits for the level-ready event. SetListeners then subscribes one
 * handler per gameplay event plus a boss hit-point listener, and Dispose stops still-looping
 * sounds and removes those subscriptions. Looping powerup idle sounds and the fire-move loop are
 * tracked by the ids PlayEffectInLoop returns, so later events can stop them. Multi-bird chains
 * are split into batches of 5, 3 and 1 clips and played by a short staggered coroutine.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using CalveVel.Helpers.Singleton;

using BubbleBirds5.Controller;
using BubbleBirds5.Model;
using static BubbleBirds5.Model.Game.Animal;
using static BubbleBirds5.Settings.GameplaySettings;
using BubbleBirds5.MetaGame.Controller;
using BubbleBirds5.GlobalEvents;

namespace BubbleBirds5.Game
{
    /// <summary>
    /// Dispose overrides the Singleton base so audio loops and event subscriptions are released
    /// before base.Dispose runs.
    /// </summary>
    public class GameAudioManager : Singleton<GameAudioManager>
    {
        private int _powerUpSoundId = -1;
        /// <summary>
        /// Id of the looping fire-move sound started when a fire powerup starts, or -1 when none is
        /// tracked; it is stopped on a fire match or in Dispose.
        /// </summary>
        private int _firebirdMoveSoundId = -1;
        /// <summary>
        /// Counts cage breaks so each break plays its sound 0.1 higher in pitch than the last; see
        /// PlayCageBreakSound.
        /// </summary>
        private int _soundCagePitch;

        /// <summary>
        /// Subscription waits until the level is ready. SetListeners removes itself from
        /// LevelReadyAction, so one InitManager call yields one set of subscriptions.
        /// </summary>
        public void InitManager()
        {
            Singleton<GameEventManager>.Instance.LevelReadyAction += SetListeners;
        }
        /// <summary>
        /// Loop ids for the idle powerup sounds, indexed 0 bomb, 1 fire, 2 rainbow; -1 marks a slot
        /// with nothing playing.
        /// </summary>
        private readonly int[] _powerupIdleSoundId = new int[] { -1, -1, -1 };
        /// <summary>
        /// Every handler added here has a matching removal in Dispose, so an event added here needs
        /// a matching line there.
        /// </summary>
        private void SetListeners()
        {
            Singleton<GameEventManager>.Instance.LevelReadyAction -= SetListeners;
            Singleton<GameEventManager>.Instance.ChainProcessStartAction += PlayBirdChainSound;
            Singleton<GameEventManager>.Instance.BirdAddAction += PlayBirdAddSound;
            Singleton<GameEventManager>.Instance.BirdSwapAction += PlayBirdSwapSound;
            Singleton<GameEventManager>.Instance.CageBreakAction += PlayCageBreakSound;
            Singleton<GameEventManager>.Instance.NestFreeAction += PlayNestFreeSound;
            Singleton<GameEventManager>.Instance.AnimalFreeAction += PlayAnimalFreeSound;
            Singleton<GameEventManager>.Instance.BirdLaunchAction += PlayBirdLaunchSound;
            Singleton<GameEventManager>.Instance.BirdCollectAnimationAction += PlayBirdCollectedSound;
            Singleton<GameEventManager>.Instance.SightMovedAction += PlaySightMoveSound;
            Singleton<GameEventManager>.Instance.PowerupActiveAction += PlayPowerupActiveSound;
            Singleton<GameEventManager>.Instance.PowerupMatchAction += PlayPowerupMatchSound;
            Singleton<GameEventManager>.Instance.PowerupStartAction += PlayPowerupStartSound;
            Singleton<GameEventManager>.Instance.BirdElectricBlowupAction += PlayBirdElectricBlowupSound;
            Singleton<GameEventManager>.Instance.BirdIceUpdateAction += PlayBirdIceUpdateSound;
            Singleton<GameEventManager>.Instance.BirdTornadoUpdateAction += PlayBirdTornadoUpdateSound;
            Singleton<GameEventManager>.Instance.BirdTornadoBlowupAction += PlayBirdTornadoBlowupSound;
            Singleton<GameEventManager>.Instance.BossSpawnAction += PlayBossSpawnSound;
            Singleton<GameEventManager>.Instance.WinAnimationStartedAction += PlayWinAnimationSound;
            // The boss hit sound comes from the global GEvents bus rather than GameEventManager,
            // and Dispose removes it separately.
            GEvents.AddListener<GE_Game.BossHitPointChange>(PlayBossHitSound);            
        }

        /// <summary>
        /// The same clip plays for every hit-point change; the event data is not read.
        /// </summary>
        private void PlayBossHitSound(GE_Game.BossHitPointChange hitInfo) {
            PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.BossLoseHp, 1.0f, 4, -1);
        }

        /// <summary>
        /// Picks the X1/X3/X5 clip trio for the chain type: 5 is match, 4 is burn or blowup
        /// depending on whether the current bullet is fire, and 3 is destroy. Any other type
        /// returns without a sound.
        /// </summary>
        private void PlayBirdChainSound(int chainType, int count)
        {
            AudioManager.ClipType chainX1, chainX3, chainX5;
            switch (chainType)
            {
                case 5:
                    chainX1 = AudioManager.ClipType.MatchX1;
                    chainX3 = AudioManager.ClipType.MatchX3;
                    chainX5 = AudioManager.ClipType.MatchX5;
                    break;
                case 4:
                    // The bullet type is read at the moment the chain starts, so the burn clips
                    // follow whatever BirdBulletController reports at that time.
                    if (Singleton<BirdBulletController>.Instance.CurrentBulletType() == BulletType.TypeFire)
                    {
                        chainX1 = AudioManager.ClipType.BurnX1;
                        chainX3 = AudioManager.ClipType.BurnX3;
                        chainX5 = AudioManager.ClipType.BurnX5;                        
                    }
                    else
                    {
                        chainX1 = AudioManager.ClipType.BlowupX1;
                        chainX3 = AudioManager.ClipType.BlowupX3;
                        chainX5 = AudioManager.ClipType.BlowupX5;
                    }
                    break;
                case 3:
                    chainX1 = AudioManager.ClipType.DestroyX1;
                    chainX3 = AudioManager.ClipType.DestroyX3;
                    chainX5 = AudioManager.ClipType.DestroyX5;
                    break;
                default:
                    return;
            }

            // Play with delay
            if (count > 1)
            {
                // Counts of zero or less fall to the else branch and still play one X1 clip; only
                // counts above one are grouped.
                GroupSoundSequence(chainX1, chainX3, chainX5, count);
            }
            else
            {
                PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(chainX1, 1.0f, 4, -1);
            }

        }
        
        /// <summary>
        /// Splits count into as many X5 clips as fit, then X3, then X1 for the rest. For example,
        /// 13 gives two X5 and one X3, 9 gives one of each, and 2 gives two X1. Zero counts are not
        /// added to the table, so each entry plays at least once.
        /// </summary>
        private void GroupSoundSequence(AudioManager.ClipType chainX1, AudioManager.ClipType chainX3, AudioManager.ClipType chainX5, int count)
        {
            // Grouping
            var soundsTable = new Dictionary<AudioManager.ClipType, int>();
            int sndCount = count / 5;
            if (sndCount > 0)
            {
                soundsTable.Add(chainX5, sndCount);
            }
            // sndCount now holds the X3 count, which the next line reuses to take the X3 clips out
            // of the remainder.
            sndCount = (count - sndCount*5)/3;
            if (sndCount > 0)
            {
                soundsTable.Add(chainX3, sndCount);
            }
            // This is the remainder after the X5 and X3 clips: for count 7 it is 7 - 5 - 0*3 = 2
            // X1 clips.
            sndCount = count - (count/5)*5 - sndCount*3;
            if (sndCount > 0)
            {
                soundsTable.Add(chainX1, sndCount);
            }
            
            // Play effect sequence
            StartCoroutine(PlaySoundSequence(soundsTable));
        }

        private void PlayBirdAddSound()
        {
            PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.NoMatch, 1.0f, 4, -1);
        }

        private void PlayBirdSwapSound()
        {
            PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.SwapBirds, 1.0f, 1.0f, -1);
        }

        private void PlayCageBreakSound()
        {
            // Pitch grows with each break: the first plays at 1.0 and the fourth at 1.3. The
            // counter is private and only incremented here.
            PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.BrakeCage, 1.0f, 1.0f + _soundCagePitch / 10.0f, -1);
            _soundCagePitch++;
        }

        private void PlayNestFreeSound()
        {
            PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.NestFree, 1.0f, 4, -1);
        }

        private void PlayAnimalFreeSound(AnimalType type)
        {
            // Passes the animal type as the last argument, where the other calls here pass -1.
            PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.SaveAnimal, 1.0f, 4, (int)type);
        }

        private void PlayBirdLaunchSound(BulletType bulletType)
        {
            PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.BirdShot, 1.0f, 4, -1);
        }
        
        private void PlayBirdCollectedSound(int poolId)
        {
            // Location ids 1 to 7 each have their own collect clip; any other id logs a warning
            // and plays nothing. poolId is only used in that warning.
            switch (PermanentSingleton<LevelController>.Instance.CurrentLevel.LocationID)
            {
                case 1:
                    PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.BirdCollectLocation1, 1.0f, 1.0f, -1);
                    break;
                case 2:
                    PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.BirdCollectLocation2, 1.0f, 1.0f, -1);
                    break;
                case 3:
                    PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.BirdCollectLocation3, 1.0f, 1.0f, -1);
                    break;
                case 4:
                    PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.BirdCollectLocation4, 1.0f, 1.0f, -1);
                    break;
                case 5:
                    PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.BirdCollectLocation5, 1.0f, 1.0f, -1);
                    break;
                case 6:
                    PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.BirdCollectLocation6, 1.0f, 1.0f, -1);
                    break;
                case 7:
                    PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.BirdCollectLocation7, 1.0f, 1.0f, -1);
                    break;
                default:
                    Debug.LogWarning("No sound for collector "+poolId+" at location "+PermanentSingleton<LevelController>.Instance.CurrentLevel.LocationID);
                    break;
            }
        }

        private void PlaySightMoveSound()
        {
            PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.SightMove, 1.0f, 4, -1);
        }

        private void PlayPowerupActiveSound(BulletType type, bool isActive)
        {
            // Every idle loop is stopped first, so at most one idle powerup loop plays at a time.
            // An inactive event just leaves all of them silent, and types other than bomb, fire
            // and rainbow start no loop.
            StopPowerupIdle();
            if (isActive)
            {
                switch (type)
                {
                    case BulletType.TypeBomb:
                        _powerupIdleSoundId[0] = PermanentSingleton<AudioManager>.Instance.PlayEffectInLoop(AudioManager.ClipType.PowerupActivateBomb, 1.0f, 1.0f);
                        break;
                    case BulletType.TypeFire:
                        _powerupIdleSoundId[1] = PermanentSingleton<AudioManager>.Instance.PlayEffectInLoop(AudioManager.ClipType.PowerupActivateFire, 1.0f, 1.0f);
                        break;
                    case BulletType.TypeRainbow:
                        _powerupIdleSoundId[2] = PermanentSingleton<AudioManager>.Instance.PlayEffectInLoop(AudioManager.ClipType.PowerupActivateRainbow, 1.0f, 1.0f);
                        break;
                }
            }
        }
        
        /// <summary>
        /// Stops the idle loop for one powerup type, or all three slots when called without an
        /// argument. Other bullet types match no case and do nothing.
        /// </summary>
        private void StopPowerupIdle(BulletType type = BulletType.Undefined)
        {
            switch (type)
            {
                case BulletType.TypeBomb:
                    if (_powerupIdleSoundId[0] != -1)
                    {
                        PermanentSingleton<AudioManager>.Instance.StopEffect(_powerupIdleSoundId[0]);
                        _powerupIdleSoundId[0] = -1;
                    }
                    break;
                case BulletType.TypeFire:
                    if (_powerupIdleSoundId[1] != -1)
                    {
                        PermanentSingleton<AudioManager>.Instance.StopEffect(_powerupIdleSoundId[1]);
                        _powerupIdleSoundId[1] = -1;
                    }
                    break;
                case BulletType.TypeRainbow:
                    if (_powerupIdleSoundId[2] != -1)
                    {
                        PermanentSingleton<AudioManager>.Instance.StopEffect(_powerupIdleSoundId[2]);
                        _powerupIdleSoundId[2] = -1;
                    }
                    break;
                case BulletType.Undefined:
                    for (int i = 0; i < _powerupIdleSoundId.Length; i++)
                    {
                        // Only this all-slots path checks AudioManager.Exist before stopping; when
                        // the audio manager is absent, a slot keeps its id.
                        if (_powerupIdleSoundId[i] != -1 && PermanentSingleton<AudioManager>.Exist) //Debug "stop null effect" PermanentSingleton<AudioManager>.Exist -- IMPORTANT!
                        {
                            PermanentSingleton<AudioManager>.Instance.StopEffect(_powerupIdleSoundId[i]);
                            _powerupIdleSoundId[i] = -1;
                        }    
                    }
                    break;
            }
        }

        private void PlayBossSpawnSound()
        {
            PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.BossGenerateBirds, 1.0f, 4, -1);
        }

        private void PlayBirdTornadoBlowupSound()
        {
            PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.TornadoDisappear, 1.0f, 4, -1);
        }

        private void PlayBirdTornadoUpdateSound()
        {
            PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.TornadoHit, 1.0f, 4, -1);
        }
        
        private void PlayBirdIceUpdateSound()
        {
            PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.IceCrack, 1.0f, 4, -1);
        }
        
        private void PlayBirdElectricBlowupSound()
        {
            PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.ElectricBird, 1.0f, 4, -1);
        }

        private void PlayWinAnimationSound()
        {
            // Idle powerup loops are stopped before the win sound plays.
            StopPowerupIdle();
            PermanentSingleton<AudioManager>.Instance.PlayEffect(AudioManager.ClipType.LevelWinAnimation, 1.0f, 1.0f, -1);
        }

        private void PlayPowerupMatchSound(BulletType type)
        {
            // Stops only the matched type's idle loop and leaves the other slots as they are.
            StopPowerupIdle(type);
            switch (type)
            {
                case BulletType.TypeBomb:
                    PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.PowerupMatchBomb, 1.0f, 4, -1);
                    break;
                case BulletType.TypeFire:
                    PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.PowerupMatchFire, 1.0f, 4, -1);
                    // A fire match also ends the fire-move loop started in PlayPowerupStartSound
                    // and clears its id.
                    if (_firebirdMoveSoundId != -1)
                    {
                        PermanentSingleton<AudioManager>.Instance.StopEffect(_firebirdMoveSoundId);
                        _firebirdMoveSoundId = -1;
                    }
                    break;
                case BulletType.TypeRainbow:
                    PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.PowerupMatchRainbow, 1.0f, 4, -1);
                    break;
            }
        }

        private void PlayPowerupStartSound(BulletType type)
        {
            // Starting a powerup ends that type's idle loop before the start clip plays.
            StopPowerupIdle(type);
            switch (type)
            {
                case BulletType.TypeBomb:
                    PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.PowerupStartBomb, 1.0f, 4, -1);
                    break;
                case BulletType.TypeFire:
                    PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.PowerupStartFire, 1.0f, 4, -1);
                    // The returned loop id is kept so that a fire match or Dispose can stop it.
                    _firebirdMoveSoundId = PermanentSingleton<AudioManager>.Instance.PlayEffectInLoop(AudioManager.ClipType.PowerupMoveFire, 1.0f, 1.0f);
                    break;
                case BulletType.TypeRainbow:
                    PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(AudioManager.ClipType.PowerupStartRainbow, 1.0f, 4, -1);
                    break;
            }
        }

        /// <summary>
        /// Plays each table entry's clip as many times as its count, waiting 0.2 divided by the
        /// entry count seconds after every play. Three entries give about 0.067 s between clips; a
        /// one-entry table waits 0.2 s.
        /// </summary>
        private IEnumerator PlaySoundSequence(Dictionary<AudioManager.ClipType, int> soundsTable)
        {
            int tableCount = soundsTable.Count;
            foreach (var item in soundsTable)
            {
                // speaker emulator
                for (int i = 0; i < item.Value; i++)
                {
                    PermanentSingleton<AudioManager>.Instance.PlayEffectRndPitch(item.Key, 1.0f, 4, -1);
                    yield return new WaitForSeconds(0.2f / tableCount);
                }
            }
            soundsTable.Clear();
        }
        
        private void PlayLocationTheme(AudioClip clip)
        {
            PermanentSingleton<AudioManager>.Instance.PlayMusic(clip);
        }
        
        /// <summary>
        /// On the first call while Common.FirstLaunch is set, clears the flag and calls
        /// ShowBanner(false); later calls skip this.
        /// </summary>
        public void LoadResources(int locationId)
        {
            if (Common.FirstLaunch)
            {
                Common.FirstLaunch = false;
                PermanentSingleton<ADController>.Instance.ShowBanner(false);
            }

            // The bundle name depends on whether the meta game is active: location 3 becomes
            // ST_location_3 outside it and meta_location_3 inside it. The loaded clip goes to
            // PlayLocationTheme, which hands it to AudioManager.PlayMusic.
            var bundlePrefix = !PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive ? "ST_location_{0}" : "meta_location_{0}";
            var loader = Singleton<AudioLoader>.Instance;
            loader.GetClip(string.Format(bundlePrefix, locationId), PlayLocationTheme, false);
        }

        /// <summary>
        /// Audio stops are guarded by AudioManager.Exist and event removals by
        /// GameEventManager.Exist, so disposal still proceeds when either manager is already gone.
        /// </summary>
        public override void Dispose()
        {
            if (_firebirdMoveSoundId != -1 && CalveVel.Helpers.Singleton.PermanentSingleton<AudioManager>.Exist)
            {
                CalveVel.Helpers.Singleton.PermanentSingleton<AudioManager>.Instance.StopEffect(_firebirdMoveSoundId);
            }
            if (_powerUpSoundId != -1 && CalveVel.Helpers.Singleton.PermanentSingleton<AudioManager>.Exist)
            {
                CalveVel.Helpers.Singleton.PermanentSingleton<AudioManager>.Instance.StopEffect(_powerUpSoundId);
                _powerUpSoundId = -1;
            }
            StopPowerupIdle();

            if (CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Exist)
            {
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.ChainProcessStartAction -= PlayBirdChainSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.BirdAddAction -= PlayBirdAddSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.BirdSwapAction -= PlayBirdSwapSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.CageBreakAction -= PlayCageBreakSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.NestFreeAction -= PlayNestFreeSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.AnimalFreeAction -= PlayAnimalFreeSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.BirdLaunchAction -= PlayBirdLaunchSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.BirdCollectAnimationAction -= PlayBirdCollectedSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.SightMovedAction -= PlaySightMoveSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.PowerupActiveAction -= PlayPowerupActiveSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.PowerupMatchAction -= PlayPowerupMatchSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.PowerupStartAction -= PlayPowerupStartSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.BirdElectricBlowupAction -= PlayBirdElectricBlowupSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.BirdIceUpdateAction -= PlayBirdIceUpdateSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.BirdTornadoUpdateAction -= PlayBirdTornadoUpdateSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.BirdTornadoBlowupAction -= PlayBirdTornadoBlowupSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.BossSpawnAction -= PlayBossSpawnSound;
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.WinAnimationStartedAction -= PlayWinAnimationSound;
                // SetListeners is removed as well, covering the case where the level never became
                // ready after InitManager.
                CalveVel.Helpers.Singleton.Singleton<GameEventManager>.Instance.LevelReadyAction -= SetListeners;
            }
            GEvents.RemoveListener<GE_Game.BossHitPointChange>(PlayBossHitSound);
            base.Dispose();
        }
    }
}
