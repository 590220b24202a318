/*
 * Component kinds; Undefined is 0, so default values read as Undefined.
 */
namespace Game.GameElements.GameComponent {
    public enum GameComponentType {
        Undefined,
        Drop,
        Cloud,
        ChainLink,
        ChainLock,
        Sarcophagus
    }
}
