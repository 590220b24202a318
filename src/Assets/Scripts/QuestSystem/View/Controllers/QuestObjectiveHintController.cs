/*
 * Marks level buttons on the map with hint sprites for quest objectives that are still open.
 * ShowAll takes every objective of the chain quest, and ShowObjectiveHint takes a single one. Both
 * pass their objectives to GatheredObjectiveHintInfo, which scans each level of the current
 * location and builds a LocationObjectiveInfo. ProcessLocationObjectiveInfo then hands each
 * level's sprite list to the LevelButtonHintView on that level's button. InitChainQuestInformer
 * must run before ShowAll, and InitMapView before any show call that finds hints.
 */
using Assets.Scripts.CardsScreen.DataBase;
using Assets.Scripts.CardsScreen.Model;
using Assets.Scripts.QuestSystem.Interfaces;
using Assets.Scripts.QuestSystem.View.Interfaces;
using BubbleBirds5.Controller;
using BubbleBirds5.Game;
using BubbleBirds5.Model.Game.Birds;
using BubbleBirds5.View.Map;
using System;
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace Assets.Scripts.QuestSystem.View.Controllers
{
    public class QuestObjectiveHintController : IQuestObjectiveHintController
    {
        private IChainQuestInformer _chainQuestInformer;

        private MapView _mapView;

        /// <summary>
        /// Off by default; when set, the gathering and processing steps write their progress to the
        /// Unity log.
        /// </summary>
        private bool _enableLog = false;

        private QuestObjectiveHintController() { }

        public static IQuestObjectiveHintController Create()
        {
            return new QuestObjectiveHintController();
        }

        public void ShowAll()
        {
            var locationObjectiveInfo = GatheredObjectiveHintInfo(_chainQuestInformer.Objectives);

            ProcessLocationObjectiveInfo(locationObjectiveInfo);
        }

        public void ShowObjectiveHint(IQuestObjectiveInformer objectiveInformer)
        {
            List<IQuestObjectiveInformer> objectiveInformerList = new List<IQuestObjectiveInformer>() { objectiveInformer };

            LocationObjectiveInfo locationObjectiveInfo = GatheredObjectiveHintInfo(objectiveInformerList);

            ProcessLocationObjectiveInfo(locationObjectiveInfo);
        }

        #region Init

        public void InitChainQuestInformer(IChainQuestInformer chainQuestInformer)
        {
            _chainQuestInformer = chainQuestInformer;
        }

        public void InitMapView(MapView mapView)
        {
            _mapView = mapView;
        }

        #endregion

        /// <summary>
        /// A level appears in the result only if at least one open objective has a positive element
        /// count there, and its sprites follow the order of objectiveInformerList.
        /// </summary>
        private LocationObjectiveInfo GatheredObjectiveHintInfo(List<IQuestObjectiveInformer> objectiveInformerList)
        {
            int locationID = PermanentSingleton<LevelController>.Instance.CurrentLocationID;

            LocationStaticData locationData = LocationDataBase.Instance.GetLocationStaticDataByLocationID(locationID);

            List<LevelObjectiveInfo> levelObjectiveInfoList = new List<LevelObjectiveInfo>();

            // Both bounds are inclusive: with LevelIndexStart 11 and LevelIndexEnd 15, levels 11
            // through 15, five in all, are checked.
            for (int levelNumber = locationData.LevelIndexStart; levelNumber <= locationData.LevelIndexEnd; levelNumber++)
            {
                string levelID = LocationDBInfoProvider.LevelNumberToID(levelNumber);

                // Declared per level, but set again for every objective, so a Color taken from one
                // objective does not carry over to the later objectives of the same level.
                Color additionalParameter = Color.Undefined;

                List<string> objectiveHintSpriteList = new List<string>();

                foreach (var objectiveInformer in objectiveInformerList)
                {
                    // Only objectives in the Open state produce hints. Every other state
                    // is skipped.
                    if ((QuestStates.Open != objectiveInformer.CurrentState.Value))
                        continue;

                    ElementType elementType = ObjectiveTypesToElementTypeConverter.ConvertToElementType(objectiveInformer.ObjectiveType);

                    // The color narrows the element count and gives a fallback sprite. It is
                    // Undefined when the objective's parameter is not a Color.
                    additionalParameter = objectiveInformer.AdditionalParameter is Color
                        ? (Color)objectiveInformer.AdditionalParameter
                        : Color.Undefined;

                    // The count is requested per level, so one objective can add a sprite to
                    // several levels.
                    var count = PermanentSingleton<LevelController>.Instance.GetGameElementCount(levelID, elementType, additionalParameter);

                    if (count <= 0)
                    {
                        if (_enableLog)
                            Debug.LogFormat("[{0}] GatheredObjectiveHintInfo - OK, level did not contain any objective info: {1}", this.GetType().Name, levelID);

                        continue;
                    }

                    string spriteName = ObjectiveHintSpriteHolder.GetSpriteName(elementType);

                    // When the element type has no sprite, the fallback is looked up by color,
                    // which may be Undefined.
                    if (string.IsNullOrEmpty(spriteName))
                        spriteName = ObjectiveHintSpriteHolder.GetSpriteName(additionalParameter);

                    // Sprites are not deduplicated: two open objectives that give the same sprite
                    // in one level add it twice.
                    objectiveHintSpriteList.Add(spriteName);

                    if (_enableLog)
                        Debug.LogFormat("[{0}] GatheredObjectiveHintInfo - OK, Location: {1}, level:{2}, sprite: {3}", this.GetType().Name, locationID, levelID, spriteName);
                }

                // Levels without any hint are left out, so the final list can be empty, in which
                // case ProcessLocationObjectiveInfo only returns.
                if (objectiveHintSpriteList.Count == 0)
                    continue;

                // For example, two open objectives where only the first has elements in level 12
                // yield one entry for level 12 holding one sprite.
                LevelObjectiveInfo levelObjectiveInfo = LevelObjectiveInfo.Create(levelID, levelNumber, objectiveHintSpriteList);

                levelObjectiveInfoList.Add(levelObjectiveInfo);
            }

            LocationObjectiveInfo locationObjectiveInfo = LocationObjectiveInfo.Create(locationID, levelObjectiveInfoList);

            return locationObjectiveInfo;
        }

        private void ProcessLocationObjectiveInfo(LocationObjectiveInfo locationObjectiveInfo)
        {
            // An empty list means no open objective had elements in any level of the location, so
            // no button is touched.
            if (0 == locationObjectiveInfo.LevelObjectiveInfoList.Count)
            {
                if (_enableLog)
                    Debug.LogFormat("[{0}] ProcessLocationObjectiveInfo - OK, location did not contain any objective info", this.GetType().Name);

                return;
            }

            if (_enableLog)
                Debug.LogFormat("[{0}] ProcessLocationObjectiveInfo - OK, we are find necessary items in this location", this.GetType().Name);

            foreach (var levelObjectiveInfo in locationObjectiveInfo.LevelObjectiveInfoList)
            {
                var levelButton = _mapView.GetLevelControl(levelObjectiveInfo.LevelID);
                // The hint view is looked up on the button's own GameObject, and buttons without
                // it are skipped silently.
                var levelHint = levelButton.gameObject.GetComponent<LevelButtonHintView>();

                if (null == levelHint)
                    continue;

                // Only levels with hints get this call; buttons of other levels are left as they
                // are.
                levelHint.ShowHintInfo(levelObjectiveInfo.ObjectiveHintSprites);
            }
        }
    }
}
