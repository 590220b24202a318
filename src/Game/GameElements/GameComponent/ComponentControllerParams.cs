/*
 * Immutable bundle of the four parts that ComponentController.Create wires together: message
 * processor, sprite, animator and animator params.
 */
using Game.GameElements.GameComponent.Interfaces.Logic;
using Game.GameElements.GameComponent.Interfaces.View;

namespace Game.GameElements.GameComponent
{
    public class ComponentControllerParams : IComponentControllerParams
    {
        public ComponentControllerParams(IMessageProcessor messageProcessor, IComponentSprite spriteReference,
            IComponentAnimator animatorReference, IComponentAnimatorParams animParams)
        {
            MessageProcessor = messageProcessor;
            SpriteReference = spriteReference;
            AnimatorReference = animatorReference;
            AnimatorParams = animParams;
        }
        
        public IComponentSprite SpriteReference { get; private set; }
        public IComponentAnimator AnimatorReference { get; private set; }
        public IMessageProcessor MessageProcessor { get; private set; }
        public IComponentAnimatorParams AnimatorParams { get; private set; }
    }
}
