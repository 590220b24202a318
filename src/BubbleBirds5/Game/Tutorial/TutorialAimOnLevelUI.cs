/*
 * Aiming tutorial window with two phases. On show it waits with its first part fully visible, then
 * fades that part out over 0.2 seconds when the sight's visibility changes. It completes as soon
 * as a bird is launched. It subscribes to these game events on show and drops them on hide, and
 * completing hides it first.
 */
using UnityEngine;
using BubbleBirds5.GlobalEvents;
using DG.Tweening;
namespace BubbleBirds5.Game.Tutorial
{
    public class TutorialAimOnLevelUI : GameTutorialWindowBase
    {
        [SerializeField]
        private Animator _anim = null;
        [SerializeField]
        private AnimatedAlpha _alphaPart1 = null;

        /// <summary>
        /// waitTap is set on every show; showAim is entered only from waitTap.
        /// </summary>
        public enum StateTutorial
        {
            none = 0,
            waitTap = 1,
            showAim = 2,
        }

        private StateTutorial _currentState;

        private const int _needCountPlayAnimAim = 3;
        private int _currentCountPlayAnimAim = 0;

        public override void ResetForTest()
        {
            base.ResetForTest();
        }

        public override void ShowTutorial()
        {
            _currentState = StateTutorial.waitTap;
            _alphaPart1.alpha = 1;

            // Subscribed before base.ShowTutorial, so no launch or sight event after the show is
            // missed.
            GEvents.AddListener<GlobalEvents.GE_Game.LaunchBird>(OnLaunchBird);
            GEvents.AddListener<GlobalEvents.GE_Game.SightChangeVisiable>(OnChangeVisiableSight);
            base.ShowTutorial();
        }

        public override void HideTutorial()
        {
            // Unsubscribes first. CompleteTutorial also calls this, so a launch ends the
            // subscriptions before the completion callback runs.
            GEvents.RemoveListener<GlobalEvents.GE_Game.LaunchBird>(OnLaunchBird);
            GEvents.RemoveListener<GlobalEvents.GE_Game.SightChangeVisiable>(OnChangeVisiableSight);
            base.HideTutorial();
        }

        public override void Initialize(string idTutorial, System.Action<bool> onComplete)
        {
            showDarkBack = false;

            base.Initialize(idTutorial, onComplete);            
        }

        protected override void OnAfterShowWindow(GameTutorialWindowBase.ParamShow data)
        {            
            base.OnAfterShowWindow(data);
        }

        private void OnEndTutorial()
        {
            CompleteTutorial(true);
        }

        private void OnLaunchBird(GlobalEvents.GE_Game.LaunchBird e)
        {
            // A launch completes the tutorial in either phase, even before the fade.
            OnEndTutorial();
        }

        private void OnChangeVisiableSight(GlobalEvents.GE_Game.SightChangeVisiable e)
        {
            // Only the first sight change after a show starts part two; later changes are ignored
            // while in showAim.
            if (_currentState == StateTutorial.waitTap)
            {
                OnStartPart2();
            }            
        }

        private void OnStartPart2()
        {
            _currentState = StateTutorial.showAim;
            // Tweens _alphaPart1.alpha from its current value to 0 over 0.2 seconds.
            DOTween.To(() => _alphaPart1.alpha, x => _alphaPart1.alpha = x, 0, 0.2f);
        }

        private void EndAnimAim()
        {
            _currentCountPlayAnimAim++;
            // Completes the tutorial once this method has been called three times.
            if (_currentCountPlayAnimAim >= _needCountPlayAnimAim)
            {
                OnEndTutorial();
            }
        }
    }
}
