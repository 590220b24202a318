/*
 * Messages for game components; None is 0 and the default value.
 */
namespace Game.GameElements.GameComponent {
    public enum GameComponentMessage {
        None,
        Touch,
        Hit,

        Unlock,
        Destroy,
        
        //power up
        Blowup,
        Match
    }
}
