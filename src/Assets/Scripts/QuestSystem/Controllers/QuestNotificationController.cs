/*
 * Answers whether some quest event needs attention: true when the current chain quest has a reward
 * ready or a quest-start flag is set. ConditionQuestStartEventMessage raises the flag and
 * CheckEventStateMessage recomputes it, both received through the global event notification system
 * from construction on. The chain quest informer is fetched through the supplied getter on each
 * use, so it follows whatever chain is current.
 */
using System;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.EventMessage;
using Assets.Scripts.QuestSystem.Interfaces;
using QuestSystem.EventMessage;
using CalveVel.Application;
using CalveVel.Controller;
using CalveVel.Helpers;

namespace Assets.Scripts.QuestSystem.Controllers
{
    public class QuestNotificationController : IQuestNotification, IHandleEventMessage<ConditionQuestStartEventMessage>, IHandleEventMessage<CheckEventStateMessage>
    {
        /// <summary>
        /// Called on every use rather than cached.
        /// </summary>
        private readonly Func<IChainQuestInformer> _chainQuestInformerGetter;

        private bool _questStarted;
        private bool _enableLog;

        #region Constructor

        private QuestNotificationController(Func<IChainQuestInformer> chainQuestInformerGetter)
        {
            _chainQuestInformerGetter = chainQuestInformerGetter;
            SubscribeToEventMessage();
        }

        #endregion

        /// <summary>
        /// Reward readiness is checked first; the flag decides only when no reward is ready.
        /// </summary>
        public bool IsSomeQuestEventHappened
        {
            get
            {
                var result = ReadyToApplyChainQuestReward() || _questStarted;
                return result;
            }
        }

        public static IQuestNotification Create(Func<IChainQuestInformer> chainQuestInformerGetter)
        {
            var instance = new QuestNotificationController(chainQuestInformerGetter);
            return instance;
        }

        #region Event handlers

        public void Handle(object sender, ConditionQuestStartEventMessage eventMessage)
        {
            if (_enableLog) UnityEngine.Debug.LogFormat("[{0}] Handle ConditionQuestStartEventMessage: {1}", GetType().Name, eventMessage.QuestName);

            // Stays set until the next CheckEventStateMessage.
            _questStarted = true;
        }

        public void Handle(object sender, CheckEventStateMessage eventMessage)
        {
            // Overwrites the flag: true only while NavigationManager reports the menu scene, false
            // in any other; ParentalQuestController posts this message on completion.
            _questStarted = NavigationManager.Instance.CurrentTypeScene == TypeScenes.menu;
        }

        #endregion

        public IChainQuestInformer GetChainQuestInformer()
        {
            return _chainQuestInformerGetter();
        }

        #region Private methods

        private bool ReadyToApplyChainQuestReward()
        {
            var chainQuestInformer = _chainQuestInformerGetter();
            // No informer counts as no reward ready.
            var result = chainQuestInformer != null && chainQuestInformer.IsReadyToApplyQuestReward;
            return result;
        }

        private void SubscribeToEventMessage()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<ConditionQuestStartEventMessage>(this);
            EventNotificationSystem.EventNotificationSystem.Global.Subscribe<CheckEventStateMessage>(this);
        }

        private void UnsubscribeFromEventMEssage()
        {
            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<ConditionQuestStartEventMessage>(this);
            EventNotificationSystem.EventNotificationSystem.Global.Unsubscribe<CheckEventStateMessage>(this);
        }

        #endregion
    }
}
