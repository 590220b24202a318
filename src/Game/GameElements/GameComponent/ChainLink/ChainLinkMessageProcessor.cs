/*
 * Passes messages to the chain-link component: it keeps the highest message value seen and, for
 * unlock, destroy, blowup or match, plays the single animation.
 */
using System;
using Game.GameElements.GameComponent.Interfaces.ComponentData;
using Game.GameElements.GameComponent.Interfaces.Logic;
using Game.GameElements.GameComponent.Interfaces.View;

namespace Game.GameElements.GameComponent.ChainLink
{
    public class ChainLinkMessageProcessor : IMessageProcessor
    {
        #region PRIVATE_FIELDS
        IComponentModel _model;
        IComponentView _view;
        #endregion

        #region IMessageProcessor
        public void Init(IComponentView view, IComponentModel model)
        {
            _model = model;
            _view = view;
        }

        /// <summary>
        /// Keeps only a message greater than the stored one, so message enum order acts as priority
        /// and lower or equal messages are dropped.
        /// </summary>
        public void SetComponentMessage(GameComponentMessage message)
        {
            if (_model.ComponentMessage < message)
            {
                _model.ComponentMessage = message;
            }
        }

        /// <summary>
        /// None and messages outside the case list do nothing. Without a view, animationComplete
        /// runs at once, so callers still get their completion.
        /// </summary>
        public void ProcessComponentMessage(Action animationStart, Action animationComplete)
        {
            if (_model.ComponentMessage == GameComponentMessage.None)
            {
                return;
            }

            switch (_model.ComponentMessage)
            {
                case GameComponentMessage.Unlock:
                case GameComponentMessage.Destroy:
                case GameComponentMessage.Blowup:
                case GameComponentMessage.Match:
                    if (animationStart != null)
                    {
                        animationStart();
                    }

                    if (_view != null)
                    {
                        _view.PlayAnimation((int)AnimationType.SingleAmim, animationComplete, _model.AnimatorParams, true);
                    }
                    else if (animationComplete != null)
                    {
                        animationComplete();
                    }
                    break;
            }
        }
        #endregion
    }
}
