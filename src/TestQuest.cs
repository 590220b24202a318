/*
 * Test component that builds a parental quest with three chains in code, starts it through
 * QuestFactory, and lets a developer post bird collection events from the Inspector context menu.
 * Start creates the reward applier that StartQuestProcess hands to the factory, so the quest
 * should be started only after Start has run. GetQuestState reads the controller made by the last
 * StartQuestProcess, while the post entries only publish messages on the global notification
 * system for any listener.
 */
using UnityEngine;
using Assets.Scripts.QuestSystem;
using Assets.Scripts.QuestSystem.StaticData;
using Assets.Scripts.QuestSystem.Interfaces;
using System.Collections.Generic;
using Assets.Scripts.QuestSystem.Factory;
using Assets.Scripts.EventNotificationSystem;
using Assets.Scripts.QuestSystem.EventMessage;

public class TestQuest : MonoBehaviour
{
    /// <summary>
    /// StartQuestProcess overwrites this serialized field, so any value set in the Inspector is
    /// replaced each time a quest is started.
    /// </summary>
    [SerializeField]
    private BaseParentalQuestStaticData _parentalQuestStaticData;

    private IParentalQuestController _parentalQuestController;
    private IQuestRewardApplier _questRewardApplier;

    private void Start()
    {
        _questRewardApplier = BaseQuestRewardApplier.Create();
    }

    private void Update()
    {

    }

    /// <summary>
    /// Builds three chains: the first asks for 10 red birds, the second for 15 green and 10 red,
    /// and the third for 15 green and 10 yellow.
    /// </summary>
    private BaseParentalQuestStaticData CreatebaseParentalQuestStaticData()
    {
        var firstChainObjectives = new List<BaseObjectiveParameter>();
        var secondChainObjectives = new List<BaseObjectiveParameter>();
        var thirdChainObjectives = new List<BaseObjectiveParameter>();

        // Each objective has a description with a {0} placeholder, its target count and the
        // CollectCollorBird objective type.
        var colorBirdObjective =
            new ColllectColorBirdObjectiveParameter()
            {
                BirdColor = BubbleBirds5.Model.Game.Birds.Color.Red,
                Name = "Collect red bird",
                TargetCount = 10,
                FormattedDescription = "Collect {0} red bird",
                ObjectiveType = ObjectiveTypes.CollectCollorBird
            };

        var greenBirdObjective =
            new ColllectColorBirdObjectiveParameter()
            {
                BirdColor = BubbleBirds5.Model.Game.Birds.Color.Green,
                Name = "Collect green bird",
                TargetCount = 15,
                FormattedDescription = "Collect {0} green bird",
                ObjectiveType = ObjectiveTypes.CollectCollorBird
            };

        var yellowObjective =
            new ColllectColorBirdObjectiveParameter()
            {
                BirdColor = BubbleBirds5.Model.Game.Birds.Color.Yellow,
                Name = "Collect yellow bird",
                TargetCount = 10,
                FormattedDescription = "Collect {0} yellow bird",
                ObjectiveType = ObjectiveTypes.CollectCollorBird
            };

        // The red and green objective values are each added to two chain lists.
        firstChainObjectives.Add(colorBirdObjective);
        secondChainObjectives.Add(greenBirdObjective);
        secondChainObjectives.Add(colorBirdObjective);
        thirdChainObjectives.Add(greenBirdObjective);
        thirdChainObjectives.Add(yellowObjective);


        var firstQuestChain =
            new BaseChainQuestStaticData()
            {
                Description = "Rescue the bird and take a prize 1",
                IconPath = "None",
                Objectives = firstChainObjectives,
                Title = "First Chain"
            };

        var secondQuestChain =
            new BaseChainQuestStaticData()
            {
                Description = "Rescue the bird and take a prize 2",
                IconPath = "None",
                Objectives = secondChainObjectives,
                Title = "Second Chain"
            };

        var thirdQuestChain =
            new BaseChainQuestStaticData()
            {
                Description = "Rescue the bird and take a prize 3",
                IconPath = "None",
                Objectives = thirdChainObjectives,
                Title = "Third Chain"
            };

        var questChains = new List<BaseChainQuestStaticData>();
        questChains.Add(firstQuestChain);
        questChains.Add(secondQuestChain);
        questChains.Add(thirdQuestChain);

        // The parental quest gets id 0 and holds the three chains in the order first, second,
        // third.
        return new BaseParentalQuestStaticData()
        {
            QuestId = 0,
            Title = "Parental Quest",
            QuestChains = questChains
        };
    }

    /// <summary>
    /// Every click rebuilds the static data and creates a new controller, replacing the reference
    /// to the previous one before starting it.
    /// </summary>
    [ContextMenu("Start QuestProcess")]
    private void StartQuestProcess()
    {
        _parentalQuestStaticData = CreatebaseParentalQuestStaticData();
        _parentalQuestController = QuestFactory.Controllers.CreateParentalQuest(_parentalQuestStaticData, _questRewardApplier);
        _parentalQuestController.StartQuest();
    }

    [ContextMenu("Get Current Quest State")]
    private void GetQuestState()
    {
        // Needs StartQuestProcess to have run first, because it reads the state from
        // _parentalQuestController.
        Assets.Scripts.QuestSystem.State.ParentalQuestState questState = _parentalQuestController.GetState();
        Debug.LogFormat("[TestQuest] GetQuestState: {0}", questState.ToString());
    }

    /// <summary>
    /// Posts 5 red birds per click, half the target of 10 in the red objective.
    /// </summary>
    [ContextMenu("Post Collecting Red Bird")]
    private void PostCollectingRedBird()
    {
        IEventNotificationPoster poster = EventNotificationSystem.Global;
        poster.Post(this, new CollectBirdEventMessage(BubbleBirds5.Model.Game.Birds.Color.Red, 5));
    }

    /// <summary>
    /// Posts 5 green birds per click, against a green target of 15.
    /// </summary>
    [ContextMenu("Post Collecting Green Bird")]
    private void PostCollectingGreenBird()
    {
        IEventNotificationPoster poster = EventNotificationSystem.Global;
        poster.Post(this, new CollectBirdEventMessage(BubbleBirds5.Model.Game.Birds.Color.Green, 5));
    }

    /// <summary>
    /// Posts 5 yellow birds per click, against a yellow target of 10.
    /// </summary>
    [ContextMenu("Post Collecting Yellow Bird")]
    private void PostCollectingYellowBird()
    {
        IEventNotificationPoster poster = EventNotificationSystem.Global;
        poster.Post(this, new CollectBirdEventMessage(BubbleBirds5.Model.Game.Birds.Color.Yellow, 5));
    }
}
