/*
 * Gathers chest object creation behind static methods. The Controllers group forwards each request
 * to the matching type's Create method. OpenConditions picks an open-condition controller from the
 * parameter's Type and builds it with that parameter.
 */
using Assets.Scripts.Chests.Controllers;
using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.Chests.StaticData;
using Assets.Scripts.Chests.View;
using System;

namespace Assets.Scripts.Chests
{
    public static class ChestFactory
    {
        public static class Controllers
        {
            public static IChestController CreateController(ChestStaticData chestStaticData, IChestRewardApplyController rewardApplyController)
            {
                // Fully qualified because, inside this nested class, the name Controllers resolves
                // to the class itself rather than the namespace.
                return Assets.Scripts.Chests.Controllers.ChestController.Create(chestStaticData, rewardApplyController);
            }

            public static IChestManager CreateManager()
            {
                return ChestManager.Create();
            }

            public static IChestRewardApplyController CreateChestRewardApplyController()
            {
                // Fully qualified like the call above, naming the type through its namespace so
                // the nested class name cannot capture it.
                return Assets.Scripts.Chests.Interfaces.ChestRewardApplyController.Create();
            }

            public static IChestRewardWindowController CreateRewardWindowController()
            {
                return Assets.Scripts.Chests.View.ChestRewardWindowController.Create();
            }
        }

        public static class OpenConditions
        {
            /// <summary>
            /// Only CollectRubies is supported; any other condition type returns null, so callers
            /// must check for it.
            /// </summary>
            public static IChestOpenConditionController CreateChestOpenConditionController(ChestOpenConditionParameter parameter)
            {
                // parameter must not be null, since its Type is read before any check.
                ChestOpenConditionType conditionType = parameter.Type;
                // A new condition type needs a case here; any unmatched type falls through to the
                // null return below.
                switch (conditionType)
                {
                    case ChestOpenConditionType.CollectRubies:
                        return CreateCollectRuby(parameter);
                }
                return null;
            }

            private static IChestOpenConditionController CreateCollectRuby(ChestOpenConditionParameter parameter)
            {
                // Hands the whole parameter to the CollectRuby constructor.
                return new CollectRuby(parameter);
            }
        }
    }
}
