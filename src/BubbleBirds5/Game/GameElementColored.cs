/*
 * Adds a bird colour to blinking elements. SetBirdColor wraps the change in before and after
 * hooks, swaps the body sprite to one named from the colour and notifies a listener. MatchColor
 * reports Undefined while a chain link is active or a closed sarcophagus is active, so such birds
 * drop out of colour matches.
 */
using BubbleBirds5.Model.Game.Birds;
using Game.GameElements.GameComponent;
using Game.GameElements.GameElement.Components;
using UnityEngine;
using Color = BubbleBirds5.Model.Game.Birds.Color;

namespace BubbleBirds5.Game
{
    public class GameElementColored : GameElementBlinking
    {

        [SerializeField]
        protected tk2dSprite _birdBodySprite;
        protected System.Action<Color> _birdColorChanged;

        public Model.Game.Birds.Color Color { get; protected set; }
        public Model.Game.Birds.Color MatchColor
        {
            get
            {
                if (GetModifierState(GameComponentType.ChainLink) == GameComponentState.Active)
                {
                    return Model.Game.Birds.Color.Undefined;
                }
                if (GetModifierState(GameComponentType.Sarcophagus) == GameComponentState.Active &&
                    (!(GetModifier(GameComponentType.Sarcophagus) as SarcophagusComponent).IsOpened))
                {
                    return Model.Game.Birds.Color.Undefined;
                }
                return Color;
            }
        }

        public void SetBirdColor(Model.Game.Birds.Color birdColor)
        {
            OnBeforeSetBirdColor(birdColor);
            Color = birdColor;
            // Undefined is still stored and the after hook still runs, but the sprite and listener
            // are skipped; a value named Red would select sprite BirdRed.
            if (birdColor != Model.Game.Birds.Color.Undefined)
            {

                if (_birdBodySprite != null)
                {
                    _birdBodySprite.SetSprite($"Bird{Color}");
                }

                if (_birdColorChanged != null)
                {
                    _birdColorChanged(birdColor);
                }
            }
            OnAfterSetBirdColor(birdColor);
        }

        public override void Reset()
        {
            // Re-activates the body sprite before the base reset, so a pooled bird shows its body
            // again.
            if(_birdBodySprite != null)
                _birdBodySprite.gameObject.SetActive(true);
            base.Reset();
        }

        protected virtual void OnBeforeSetBirdColor(Color birdColor) { }
        protected virtual void OnAfterSetBirdColor(Color birdColor) { }
    }
}
