/*
 * Turns match, blow-up or destroy messages on a sarcophagus component into the sarcophagus-switch
 * animation. Messages are stored by SetComponentMessage and acted on in ProcessComponentMessage,
 * which reports start and completion through the callbacks that ComponentController supplies.
 */
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using Game.GameElements.GameComponent.Interfaces.Logic;
using Game.GameElements.GameComponent.Interfaces.View;

namespace Game.GameElements.GameComponent.Sarcophagus
{
    public class SarcophagusProcessor : IMessageProcessor
    {
        private IComponentModel _model;
        private IComponentView _view;

        public SarcophagusProcessor()
        { }

        public void Init(IComponentView view, IComponentModel model)
        {
            _model = model;
            _view = view;
        }

        public void SetComponentMessage(GameComponentMessage message)
        {
            if (_model.ComponentMessage < message)
            {
                _model.ComponentMessage = message;
            }
        }

        public void ProcessComponentMessage(System.Action animationStart, System.Action animationComplete)
        {
            if (_model.ComponentMessage == GameComponentMessage.None)
                return;

            // A value of -1 marks that no animation was chosen, so only the listed messages reach
            // the playback block below.
            int animationType = -1;

            switch (_model.ComponentMessage)
            {
                case GameComponentMessage.Match:
                case GameComponentMessage.Blowup:
                case GameComponentMessage.Destroy:
                    {
                        animationType = (int) AnimationType.blocker_sarcophagus_switch;
                    }
                    break;
            }

            // For any other non-None message neither callback runs, and the message stays stored
            // in the model because nothing clears it.
            if (animationType != -1)
            {
                if (animationStart != null)
                    animationStart();

                if (_view != null)
                    _view.PlayAnimation(animationType, animationComplete, _model.AnimatorParams);
                else if (animationComplete != null)
                    animationComplete();
            }
        }
    }
}
