/*
 * Checks a whole board, or whether adding an element against another is allowed.
 */
namespace BubbleBirds5.Model.Game.Validators {
    public interface IGameBoardValidator {

        bool Validate();

        bool ValidateAddElement(IGameBoardElement currentElement, IGameBoardElement element);
    }
}
