/*
 * A sprite name and a visibility flag, both settable.
 */
namespace Game.GameElements.GameComponent.Interfaces.View {
    public interface IComponentSprite {
        string Sprite { get; set; }
        bool IsVisible { get; set; }
    }
}
