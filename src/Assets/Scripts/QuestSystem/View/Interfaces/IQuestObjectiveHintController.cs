/*
 * Shows objective hints, either all of them or for one objective, using the chain quest informer
 * and the map view it is given.
 */
using Assets.Scripts.QuestSystem.Interfaces;
using BubbleBirds5.View.Map;

namespace Assets.Scripts.QuestSystem.View.Interfaces
{
    public interface IQuestObjectiveHintController
    {
        void ShowAll();
        void ShowObjectiveHint(IQuestObjectiveInformer objectiveInformer);
        void InitChainQuestInformer(IChainQuestInformer chainQuestInformer);
        void InitMapView(MapView mapView);
    }
}
