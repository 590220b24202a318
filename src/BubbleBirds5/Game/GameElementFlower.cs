/*
 * A coloured flower element that fills the flower animator's parameters with itself and its
 * colour, replays an animation after each colour change, and clears tweens and animator state on
 * reset.
 */
using BubbleBirds5.Model.Game.Birds;
using DG.Tweening;
using Game.GameElements.GameComponent;
using static BubbleBirds5.Game.AnimatorBase;

namespace BubbleBirds5.Game
{
    public class GameElementFlower : GameElementColored
    {
        private FlowerAnimator.ParamAnim _animData = new FlowerAnimator.ParamAnim();	

		public bool IsReserved { get; set; }
        
        protected override void OnInitStartedAnim(int typeAnim, object data = null)
        {
            if (data is FlowerAnimator.ParamAnim)
            {
                _animData = data as FlowerAnimator.ParamAnim;
            }
            // Filled on every start, so the animator always gets this element and its current
            // colour, even when the caller passed no data.
            _animData.GameElement = this;
            _animData.ColorBird = Color;
            AnimSubTypeDefault type = ConvertType<AnimSubTypeDefault>(typeAnim);
            switch (type)
            {
                case AnimSubTypeDefault.drop:
                    // A drop frees the flower from chain and cloud modifiers before the base
                    // starts the animation.
                    SetModifiersState(new[] { GameComponentType.ChainLink, GameComponentType.ChainLock, GameComponentType.Cloud }, GameComponentState.Disabled);
                    break;
            }
            base.OnInitStartedAnim(typeAnim, _animData);
        }

        protected override void OnAfterSetBirdColor(Color birdColor)
        {
            StartAnim(0);
            base.OnAfterSetBirdColor(birdColor);
        }

        public override void Reset()
        {
            DOTween.Kill(gameObject);
            StopAnim();
            ReInitAnimator();
            base.Reset();
        }
    }
}
