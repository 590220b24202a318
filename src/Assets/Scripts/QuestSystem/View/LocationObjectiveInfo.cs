/*
 * Holds the data for one location: its ordinal number and the objective info for each of its
 * levels. The constructor stores the given list reference as it is, and Create only calls the
 * constructor.
 */
using System.Collections.Generic;

namespace Assets.Scripts.QuestSystem.View
{
    /// <summary>
    /// Содержит информацию о локе (порядковый номер лока, список уровней лока)
    /// </summary>
    public class LocationObjectiveInfo
    {
        public int LocationNumber;
        public List<LevelObjectiveInfo> LevelObjectiveInfoList;

        public LocationObjectiveInfo(int locationNumber, List<LevelObjectiveInfo> levelObjectiveInfoList)
        {
            LocationNumber = locationNumber;
            LevelObjectiveInfoList = levelObjectiveInfoList;
        }

        public static LocationObjectiveInfo Create(int locationNumber, List<LevelObjectiveInfo> levelObjectiveInfoList)
        {
            return new LocationObjectiveInfo(locationNumber, levelObjectiveInfoList);
        }
    }
}
