/*
 * Links one component's model, view and message processor, and exposes the component's lifecycle
 * to ComponentsManager. Create builds the model and view once, then wires in the processor,
 * sprite, animator and animator params. Init loads the model from JSON, and later calls route
 * messages through the processor. The processor reports animation start and end back through
 * ProcessStart and ProcessComplete. Those methods forward the current message to subscribed
 * listeners; ProcessComplete then clears the message to None.
 */
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using Game.GameElements.GameComponent.Interfaces.View;
using Game.GameElements.GameComponent.Interfaces.Logic;

namespace Game.GameElements.GameComponent
{
    public class ComponentController : IComponentController
    {
        private IComponentModel _model;
        private IComponentView _view;
        private IMessageProcessor _messageProcessor;
        /// <summary>
        /// Guards the one-time creation of the model and view, so repeated Create calls rebind the
        /// parts without replacing the model.
        /// </summary>
        private bool _isCreated;

        private event System.Action<GameComponentMessage> StartMessageProcess;
        private event System.Action<GameComponentMessage> CompleteMessageProcess;

        public ComponentController()
        {
        }

        public void Create(IComponentControllerParams controllerParams)
        {
            if (!_isCreated)
            {
                _view = new ComponentView();
                _model = new ComponentModel();
                _isCreated = true;
            }

            // Parameters of any other IComponentControllerParams type are ignored silently, which
            // leaves the processor null. Messages then become no-ops.
            ComponentControllerParams concreteParams = controllerParams as ComponentControllerParams;
            if(concreteParams != null)
            {
                _messageProcessor = concreteParams.MessageProcessor;
                // The processor receives the same model and view that the controller holds, so
                // state written by the processor is what the getters below return.
                _messageProcessor.Init(_view, _model);
                _view.Init(concreteParams.SpriteReference, concreteParams.AnimatorReference);
                _model.AnimatorParams = concreteParams.AnimatorParams;
            }
        }

        /// <summary>
        /// Create must run first; otherwise _model and _view are null and this call throws.
        /// </summary>
        public void Init(string componentModelString, GameComponentState initialState = GameComponentState.Active)
        {
            _model.Init(componentModelString);
            // The sprite is shown only for the Active initial state. A non-Active state overrides
            // the Active state that ComponentModel.Init sets for known types.
            _view.SetSpriteVisibility(initialState == GameComponentState.Active);
            if (initialState != GameComponentState.Active)
            {
                _model.ComponentState = initialState;
            }
        }

        public GameComponentType GetComponentType()
        {
            return _model.ComponentType;
        }
        
        public GameComponentState GetComponentState()
        {
            return _model.ComponentState;
        }
        
        public GameComponentMessage GetComponentMessage()
        {
            return _model.ComponentMessage;
        }

        public void SetComponentMessage(GameComponentMessage message)
        {
            if(_messageProcessor != null)
            {
                _messageProcessor.SetComponentMessage(message);
            }
        }
        
        public void ProcessComponentMessage ()
        {
            if(_messageProcessor != null)
            {
                _messageProcessor.ProcessComponentMessage(ProcessStart, ProcessComplete);
            }
        }
        
        /// <summary>
        /// Removing before adding stops the same delegate from being subscribed twice when this is
        /// called repeatedly.
        /// </summary>
        public void SetMessageProcessStartCallback(System.Action<GameComponentMessage> startCallback)
        {
            StartMessageProcess -= startCallback;
           StartMessageProcess += startCallback;
        }

        public void SetMessageProcessCompleteCallback(System.Action<GameComponentMessage> completeCallback)
        {
            CompleteMessageProcess -= completeCallback;
            CompleteMessageProcess += completeCallback;
        }
        
        /// <summary>
        /// Clears every listener and resets the model and view, but keeps the processor and the
        /// created flag. Calling Init again later reuses this controller.
        /// </summary>
        public void Reset()
        {
            StartMessageProcess = null;
            CompleteMessageProcess = null;
            _model.Reset();
            _view.Reset();
        }

        private void ProcessStart()
        {
           if(StartMessageProcess != null)
                StartMessageProcess(_model.ComponentMessage);
        }

        /// <summary>
        /// Listeners are invoked before the message is cleared, so they still receive the message
        /// that caused the animation.
        /// </summary>
        private void ProcessComplete()
        {
            if(CompleteMessageProcess != null)
                CompleteMessageProcess(_model.ComponentMessage);
            _model.ComponentMessage = GameComponentMessage.None;
        }
    }
}
