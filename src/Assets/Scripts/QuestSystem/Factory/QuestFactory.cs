/*
 * Static entry points for building quest objectives and quest controllers; the factory keeps no
 * state of its own. QuestObjectives.Create chooses an objective controller from the parameter's
 * objective type and returns null for unsupported types, so callers must check the result. Each
 * Controllers method forwards to the static Create of a concrete type and passes its dependencies
 * through unchanged. Several view controllers take getter delegates instead of instances, which
 * leaves the time of each lookup to the created controller.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Model.Game.Birds;
using Assets.Scripts.QuestSystem.Controllers;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.StaticData;
using Assets.Scripts.QuestSystem.View.Controllers;
using Assets.Scripts.QuestSystem.View.Interfaces;
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.Chests;
using System;

namespace Assets.Scripts.QuestSystem.Factory
{
    public static class QuestFactory
    {
        /// <summary>
        /// Builders for quest objectives; the objective type inside the parameter decides which
        /// controller is created.
        /// </summary>
        public static class QuestObjectives
        {
            /// <summary>
            ///     Creates quest objective with provided parameters.
            ///     Specify ObjectiveTypes and BaseObjectiveParameter.
            /// </summary>
            public static IQuestObjective Create(BaseObjectiveParameter baseObjectiveParameter)
            {
                // Dispatches on the value returned by GeObjectiveTypes.
                switch (baseObjectiveParameter.GeObjectiveTypes())
                {
                    case ObjectiveTypes.CollectCollorBird:
                        return CreateCollectColorBirdObjective(baseObjectiveParameter);
                    case ObjectiveTypes.CollectElectroBird:
                        return CreateCollectElectroBirdObjective(baseObjectiveParameter);
                    default:
                        // Any other objective type gets no objective, so the caller receives null.
                        return null;
                }
            }

            /// <summary>
            /// Passes the parameter on unchanged; the collect-colour-bird controller reads its own
            /// settings from it.
            /// </summary>
            private static IQuestObjective CreateCollectColorBirdObjective(BaseObjectiveParameter baseObjectiveParameter)
            {
                return new CollectBirdObjectiveController(baseObjectiveParameter);
            }
            
            /// <summary>
            /// Passes the parameter on unchanged to the electro-bird objective controller.
            /// </summary>
            private static IQuestObjective CreateCollectElectroBirdObjective(BaseObjectiveParameter baseObjectiveParameter)
            {
                return new CollectElectroBirdObjectiveController(baseObjectiveParameter);
            }
        }
        /// <summary>
        ///     Only compositions should be created here.          
        ///     Other create functions where compositions created should be private.
        /// </summary>
        public static class Controllers
        {
            /// <summary>
            /// The chest register is handed to the manager at construction.
            /// </summary>
            public static IQuestManager CreateQuestManager(IChestRegister chestRegister)
            {
                return QuestManager.Create(chestRegister);
            }

            /// <summary>
            /// The reward applier passed here is the one the created quest controller holds;
            /// BaseQuestRewardApplier is one implementation.
            /// </summary>
            public static IParentalQuestController CreateParentalQuest(BaseParentalQuestStaticData parentalQuestStaticData, IQuestRewardApplier questRewardApplier)
            {
                return ParentalQuestController.Create(parentalQuestStaticData, questRewardApplier);
            }

            /// <summary>
            /// Takes the same kind of reward applier as CreateParentalQuest, together with the
            /// chain quest's static data.
            /// </summary>
            public static IChainQuestController CreateChainQuest(BaseChainQuestStaticData chainQuestStaticData, IQuestRewardApplier questRewardApplier)
            {
                return ChainQuestController.Create(chainQuestStaticData, questRewardApplier);
            }

            public static IQuestNewsController CreateQuestNewsController()
            {
                return QuestNewsWindowController.Create();
            }
            
            /// <summary>
            /// The chest, parental and chain informers are passed as getters, while the trigger
            /// informer is passed as an instance, for example a QuestTriggerDataController.
            /// </summary>
            public static IQuestViewController CreateQuestViewController(Func<IChestInformer> chestInformerGetter, Func<IParentalQuestInformer> parentalQuestInformerGetter, Func<IChainQuestInformer> chainQuestInformerGetter, IQuestTriggerDataInformer questTriggerDataInformer)
            {
                return QuestViewController.Create(chestInformerGetter, parentalQuestInformerGetter, chainQuestInformerGetter, questTriggerDataInformer);
            }
            
            /// <summary>
            /// A composition: the window controller and the early-news window controller must be
            /// created first, for example with CreateQuestWindowController and
            /// CreateQuestEarlyNewsWindowController.
            /// </summary>
            public static IQuestViewOnLocationController CreateViewOnLocationController(IQuestWindowController questWindowController, IQuestEarlyNewsWindowController questEarlyNewsWindowController)
            {
                return QuestViewOnLocationController.Create(questWindowController, questEarlyNewsWindowController);
            }

            public static IQuestWindowController CreateQuestWindowController()
            {
                return QuestWindowController.Create();
            }

            public static IQuestObjectiveHintController CreaQuestObjectiveHintController()
            {
                return QuestObjectiveHintController.Create();
            }

            public static IQuestLoseWindowController CreateLoseWindowController()
            {
                return QuestLoseWindowController.Create();
            }

            public static IInternetConnectionErrorPopupController CreateInternetConnectionErrorPopupController()
            {
                return InternetConnectionErrorPopupController.Create();
            }

            /// <summary>
            /// Receives the chain quest informer through a getter instead of a direct instance.
            /// </summary>
            public static IQuestNotification CreateQuestNotification(Func<IChainQuestInformer> chainQuestInformerGetter)
            {
                return QuestNotificationController.Create(chainQuestInformerGetter);
            }

            /// <summary>
            /// The chest informer holder is passed straight through to the keeper controller.
            /// </summary>
            public static IQuestChestKeeper CreateQuesChestKeeper(IChestInformerHolder chestInformerHolder)
            {
                return QuestChestKeeperController.Create(chestInformerHolder);
            }

            public static IQuestEarlyNewsWindowController CreateQuestEarlyNewsWindowController()
            {
                return QuestEarlyNewsWindowWindowController.Create();
            }

            /// <summary>
            /// The returned controller is already subscribed to messages; call its Init so that its
            /// saved started quests are loaded.
            /// </summary>
            public static IQuestTriggerDataController CreateQuestTriggerDataController()
            {
                return QuestTriggerDataController.Create();
            }
        }
    }
}
