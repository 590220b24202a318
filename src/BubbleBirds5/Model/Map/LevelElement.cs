/*
 * A map element that also holds one level's file data, which MapElement.ToJSON does not write.
 */
using Assets.Scripts.CardsScreen.DataBase;
using BubbleBirds5.Model.Level;

namespace BubbleBirds5.Model.Map
{
    public  class LevelElement: MapElement
    {
        public LevelElement():base() {}

        public LevelFileData Level { get; set; }
    }
}
