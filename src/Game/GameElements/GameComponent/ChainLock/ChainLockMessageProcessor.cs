/*
 * Turns a match, blow-up or destroy message on a chain-lock component into the lock-switch
 * animation. Messages are collected through SetComponentMessage and acted on later in
 * ProcessComponentMessage. That split lets several events in one step collapse into a single
 * stored message. Init must be called first, because both other methods read the model.
 */
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using Game.GameElements.GameComponent.Interfaces.Logic;
using Game.GameElements.GameComponent.Interfaces.View;

namespace Game.GameElements.GameComponent.ChainLock
{
    public class ChainLockMessageProcessor : IMessageProcessor
    {
        private IComponentModel _model;
        private IComponentView _view;

        public ChainLockMessageProcessor()
        { }

        public void Init(IComponentView view, IComponentModel model)
        {
            _model = model;
            _view = view;
        }

        public void SetComponentMessage(GameComponentMessage message)
        {
            // Keeps only the larger enum value, so messages can only escalate until
            // ComponentController sets the model back to None after an animation completes.
            if(_model.ComponentMessage < message)
            {
                _model.ComponentMessage = message;
            }
        }

        public void ProcessComponentMessage(System.Action animationStart, System.Action animationComplete)
        {
            if (_model.ComponentMessage == GameComponentMessage.None)
                return;

            // Any message other than None, Match, Blowup or Destroy does nothing here. Neither
            // callback runs, so the message stays stored in the model.
            switch (_model.ComponentMessage)
            {
                case GameComponentMessage.Match:
                case GameComponentMessage.Blowup:
                case GameComponentMessage.Destroy:
                {
                    if (animationStart != null)
                        animationStart();

                    // Without a view the completion callback fires at once, so the caller's
                    // completion logic still runs and the message is still cleared.
                    if (_view != null)
                            _view.PlayAnimation((int)AnimationType.blocker_lock_switch, animationComplete, _model.AnimatorParams);
                        else if (animationComplete != null)
                            animationComplete();
                }
                break;
            }
        }
    }
}
