/*
 * Modification kinds: none is 0 and the default, cloud is 1.
 */
namespace BubbleBirds5.Model.Game {
    public enum TypeModification {
        none,
        cloud
    }
}
