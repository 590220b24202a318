/*
 * Turns gameplay events into character animation states by setting a state on one reused
 * PlayCharacterAnimation object and reporting it through GEvents. Init must run before any
 * handler, because it fetches the logger they all write to and subscribes them to GameEventManager
 * and the ContinueAfterBuyBall global event. Dispose removes those subscriptions. Match chains are
 * counted so only every third one plays the match animation, and the boss animation unsubscribes
 * itself after its first activation.
 */
using BubbleBirds5.Events;
using BubbleBirds5.Game;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Game;
using BubbleBirds5.Logger;
using BubbleBirds5.View.Animation;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.Controller.Game
{
	public class PlayerAnimationController : Singleton<PlayerAnimationController>
	{
		/// <summary>
		/// One instance is reused for every report, with only its state changed before each one.
		/// </summary>
		private GE_Game.PlayCharacterAnimation _eventAnim = new GE_Game.PlayCharacterAnimation();
		/// <summary>
		/// Counts match chains since the last match animation. ResetAnimation does not clear it, so
		/// a partial count carries across a level restart.
		/// </summary>
		private int _matchCount = 0;
		private const int NeedMatch = 3;

		private CustomLogProvider _logger;
		
		public override void Init()
		{
			_logger = CalveVel.Helpers.Singleton.PermanentSingleton<LoggerController>.Instance.Logger;
			base.Init();
			GameEventManager.Instance.BossActiveAction += PlayBossShowedAnimation;
			GameEventManager.Instance.MatchChainProcessStartAction += PlayMatchAnimation;
			GameEventManager.Instance.WinAnimationStartedAction += PlayWinAnimation;
			GameEventManager.Instance.LoseAnimationStartedAction += PlayLoseAnimation;
			GameEventManager.Instance.AlarmAnimationSetAction += PlayAlarmAnimation;
			GameEventManager.Instance.LevelRestartInitAction += ResetAnimation;
			GEvents.AddListener<GE_Game.ContinueAfterBuyBall>(ContinueAfterBuyBall);
		}

		/// <summary>
		/// A restart puts the character back in the ManyBalls state, the same as clearing the
		/// alarm.
		/// </summary>
		private void ResetAnimation()
		{
			_logger.LogFormat(this, "ResetAnimation");
			PlayAlarmAnimation(false);
		}

		/// <summary>
		/// true selects FewBalls and false selects ManyBalls.
		/// </summary>
		private void PlayAlarmAnimation(bool isPlaying)
		{
			_logger.LogFormat(this, "PlayAlarmAnimation({0})", isPlaying);
			
			if (isPlaying)
			{
				_eventAnim.state = BaseCharacterAnimation.StateCharacter.FewBalls;
				GEvents.Report(_eventAnim);
			}
			else
			{
				_eventAnim.state = BaseCharacterAnimation.StateCharacter.ManyBalls;
				GEvents.Report(_eventAnim);
			}
		}
		
		public void InitAnimationStart()
		{
			_logger.LogFormat(this, "InitAnimationStart");
			_eventAnim.state = BaseCharacterAnimation.StateCharacter.Start;
			GEvents.Report(_eventAnim);
		}

		private void PlayBossShowedAnimation(bool isActive)
		{
			_logger.LogFormat(this, "PlayBossShowedAnimation");
			if (isActive)
			{
				_eventAnim.state = BaseCharacterAnimation.StateCharacter.BossShow;
				GEvents.Report(_eventAnim);
				// Unsubscribes after the first activation so later activations do not replay it. A
				// false value changes nothing and keeps the subscription.
				GameEventManager.Instance.BossActiveAction -= PlayBossShowedAnimation;
			}
		}

		private void PlayMatchAnimation(int matchedBirds, int matchNumber)
		{
			_logger.LogFormat(this, "PlayMatchAnimation({0}, {1})", matchedBirds, matchNumber);
			_matchCount++;
			// Example: the first two chains only count up, and the third reports Match and resets
			// the count to 0, so chains 3, 6 and 9 animate.
			if (_matchCount == NeedMatch)
			{
				_eventAnim.state = BaseCharacterAnimation.StateCharacter.Match;
				GEvents.Report(_eventAnim);
				_matchCount = 0;
			}
		}

		public void PlayWinAnimation()
		{
			_logger.LogFormat(this, "PlayWinAnimation");
			_eventAnim.state = BaseCharacterAnimation.StateCharacter.Win;
			GEvents.Report(_eventAnim);
		}

		private void PlayLoseAnimation()
		{
			_logger.LogFormat(this, "PlayLoseAnimation");
			_eventAnim.state = BaseCharacterAnimation.StateCharacter.Lose;
			GEvents.Report(_eventAnim);
		}
		
		private void ContinueAfterBuyBall(GE_Game.ContinueAfterBuyBall data)
		{
			_eventAnim.state = BaseCharacterAnimation.StateCharacter.BuyBalls;
			GEvents.Report(_eventAnim);
		}
		
		public override void Dispose()
		{
			_logger.LogFormat(this, "Dispose");
			RemoveHandlers();
			base.Dispose();
		}

		private void RemoveHandlers()
		{
			_logger.LogFormat(this, "RemoveHandlers");
			// The manager's Exist flag is checked before any of its events are touched.
			if (GameEventManager.Exist)
			{
				GameEventManager.Instance.BossActiveAction -= PlayBossShowedAnimation;
				GameEventManager.Instance.MatchChainProcessStartAction -= PlayMatchAnimation;
				GameEventManager.Instance.WinAnimationStartedAction -= PlayWinAnimation;
				GameEventManager.Instance.LoseAnimationStartedAction -= PlayLoseAnimation;
				GameEventManager.Instance.AlarmAnimationSetAction -= PlayAlarmAnimation;
				GameEventManager.Instance.LevelRestartInitAction -= ResetAnimation;
				GEvents.RemoveListener<GE_Game.ContinueAfterBuyBall>(ContinueAfterBuyBall);
			}
		}
	}
}
