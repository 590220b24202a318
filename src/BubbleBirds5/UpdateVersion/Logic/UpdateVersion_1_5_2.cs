/*
 * Runs only for profiles where the lookup of quest "VD_Q_01_treePlant" returns data. It walks the
 * profile's quests in the order GetAllQuest yields them and skips ids missing from the level
 * table. It keeps the last closed or completed listed quest, with its level, until it reaches a
 * listed quest in any other state. It then removes four meta-map tutorials. Other profiles are
 * left unchanged before completion is signalled.
 */
using BubbleBirds5.Controller;
using BubbleBirds5.Model.Profile;
using CalveVel.Helpers.Singleton;
using System.Collections.Generic;
using CalveVel.Profile;

namespace BubbleBirds5.UpdateVersion.Logic
{
    public sealed class UpdateVersion_1_5_2 : UpdateVersionManager
    {
        /// <summary>
        /// Maps each listed quest id to a level number, which GetOpenLevelForQuest reads.
        /// </summary>
        private Dictionary<string, int> _needlevelForQuest = new Dictionary<string, int>
        {
                {"Quest_ED_Q_01_cocoaPlant", 1},
                {"Quest_ED_Q_02_cocoaWater", 2},
                {"Quest_ED_Q_03_factoryRepair_1", 3},
                {"Quest_ED_Q_04_factoryRepair_2", 5},
                {"Quest_ED_Q_05_launchFactory", 8},
                {"Quest_ED_Q_06_plantBerries", 10},
                {"Quest_ED_Q_07_waterApricot", 11},
                {"Quest_ED_Q_08_potRepair", 12},
                {"Quest_ED_Q_09_buildPots", 14},
                {"Quest_ED_Q_10_fillPots", 15},
                {"Quest_ED_Q_11_brewSyrop", 18},
                {"Quest_ED_Q_12_paintEggs", 19},
                {"Quest_ED_Q_13_publishCard", 20},
        };

        /// <summary>
        /// Ids missing from the table yield 0; for example "Quest_ED_Q_04_factoryRepair_2" gives 5
        /// and an unknown id gives 0.
        /// </summary>
        private int GetOpenLevelForQuest(string idQuest)
        {
            if(_needlevelForQuest.ContainsKey(idQuest))
                return _needlevelForQuest[idQuest];

            return 0;
        }

        protected override void OnUpdateVersion()
        {
            Profile curProfile = PermanentSingleton<ProfileController>.Instance.Current;
            var openTree = "VD_Q_01_treePlant";
            var openTreeQuest = curProfile.Quests.GetDataQuest(openTree);

            // The tutorial removals below sit inside this branch, so they only happen when the
            // tree quest exists.
            if (openTreeQuest != null)
            {
                QuestData currentQuest = null;
                int currentLevel = 0;
                // Example: if the listed quests come in the order Q_01 completed, Q_02 closed,
                // Q_03 active, the scan ends holding Q_02 with level 2. The result depends on the
                // iteration order of the collection.
                foreach (var VARIABLE in curProfile.Quests.GetAllQuest())
                {
                    if(!_needlevelForQuest.ContainsKey(VARIABLE.Value.IdQuest))
                        continue;

                    bool isClosed = VARIABLE.Value.State == QuestState.closed ||
                                    VARIABLE.Value.State == QuestState.completed;
                    if (isClosed)
                    {
                        // Both branches assign the same values, so each closed or completed quest
                        // replaces the previous one and the last one before the break wins.
                        if (currentQuest == null)
                        {
                            currentQuest = VARIABLE.Value;
                            currentLevel = GetOpenLevelForQuest(VARIABLE.Value.IdQuest);
                        }
                        else
                        {
                            currentQuest = VARIABLE.Value;
                            currentLevel = GetOpenLevelForQuest(VARIABLE.Value.IdQuest);
                        }
                    }
                    else
                    {
                        // The first listed quest that is neither closed nor completed ends the
                        // scan; closed quests after it are not considered.
                        break;
                    }
                }


                PermanentSingleton<ProfileController>.Instance.Current.Tutorial.RemoveTutorial(
                    "TutorialMetaMap_01");
                PermanentSingleton<ProfileController>.Instance.Current.Tutorial.RemoveTutorial(
                    "TutorialMetaMap_02");
                PermanentSingleton<ProfileController>.Instance.Current.Tutorial.RemoveTutorial(
                    "TutorialMetaMap_03");
                PermanentSingleton<ProfileController>.Instance.Current.Tutorial.RemoveTutorial(
                    "TutorialMetaMap_04");
            }
            base.OnUpdateVersion();
        }
    }
}
