/*
 * Handles messages for a cloud component. Any pending message plays the cloud-disappear animation,
 * whatever its kind. Messages are stored first and played later through ProcessComponentMessage,
 * with start and completion reported through the callbacks that ComponentController supplies.
 */
using Game.GameElements.GameComponent.Interfaces.Logic;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using Game.GameElements.GameComponent.Interfaces.View;

namespace Game.GameElements.GameComponent.Cloud
{
    public class CloudMessageProcessor : IMessageProcessor
    {
        private IComponentModel _model;
        private IComponentView _view;

        public CloudMessageProcessor()
        { }

        public void Init(IComponentView view, IComponentModel model)
        {
            _model = model;
            _view = view;
        }

        public void SetComponentMessage(GameComponentMessage message)
        {
            // A new message replaces the stored one only if its enum value is higher, so a weaker
            // message cannot overwrite a stronger one.
            if(_model.ComponentMessage < message)
                _model.ComponentMessage = message;
        }

        public void ProcessComponentMessage(System.Action animationStart, System.Action animationComplete)
        {
            if (_model.ComponentMessage == GameComponentMessage.None)
                return;

            // Unlike the chain-lock and sarcophagus processors, there is no filter on the message
            // kind: any non-None message starts the disappear animation.
            if (animationStart != null)
                animationStart();

            if (_view != null)
                _view.PlayAnimation((int)AnimationType.blocker_cloud_disappear, animationComplete, _model.AnimatorParams);
            else if (animationComplete != null)
                animationComplete();
        }
    }
}
