/*
 * Component states; None is 0, so default values read as None.
 */
namespace Game.GameElements.GameComponent {
    public enum GameComponentState {
        None,
        Active,
        Disabled
    }
}
