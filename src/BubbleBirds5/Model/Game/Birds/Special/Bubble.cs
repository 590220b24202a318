/*
 * A special bird whose type name is "Bubble"; Clone builds a new Bubble and sets only its Center
 * to the given coordinates.
 */
namespace BubbleBirds5.Model.Game.Birds.Special
{

    ///Пузырь
    public class Bubble : SpecialBird
    {
        public Bubble() { }

        ///Название типа
        public override string Name
        {
            get { return "Bubble"; }
        }

        public override IGameBoardElement Clone(GameBoardPoint newCoordinates)
        {
            Bubble cl = new Bubble();
            cl.Center = newCoordinates;

            return cl;
        }
    }
}
