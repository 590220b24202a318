/*
 * Shows one daily-bonus reward: coins, a power-up, or both joined by a plus label, with each count
 * multiplied by the reward factor. The get, show and hide methods play the alpha tween and, for
 * get, the position tween. Reset hides every part and puts the sprites back at their start
 * positions, so one instance can be filled again by init.
 */
using UnityEngine;
using BubbleBirds5.Controller.DailyBonus;
using I2.Loc;

namespace BubbleBirds5.View.DailyBonus
{
    public class BonusView : MonoBehaviour
    {
        [SerializeField] private UISprite _coinSprite;
        [SerializeField] private UISprite _powerUpSprite;
        [SerializeField] private UILabel _coinsCountLabel;
        [SerializeField] private UILabel _powerUpCountLabel;
        [SerializeField] private UILabel _plusLabel;
        [SerializeField] private TweenAlpha _tweenAlpha;
        [SerializeField] private TweenPosition _tweenPosition;

        [SerializeField] private Vector3 _coinStartPosition = Vector3.zero;
        [SerializeField] private Vector3 _powerUpStartPosition = Vector3.zero;

        /// <summary>
        /// With only one kind of reward, the other kind's sprite is moved to the local origin so
        /// that the single item sits centred. Example: 50 coins with factor 2 shows "+100".
        /// </summary>
        public void init(Bonus bonus, int rewardFactor)
        {
            if (bonus.Coins > 0)
            {
                NGUITools.SetActive(_coinSprite.gameObject, true);
                NGUITools.SetActive(_coinsCountLabel.gameObject, true);

                _coinsCountLabel.text = "+" + bonus.Coins * rewardFactor;
            }
            else
            {
                NGUITools.SetActive(_coinSprite.gameObject, false);
                NGUITools.SetActive(_coinsCountLabel.gameObject, false);

                _powerUpSprite.transform.localPosition = Vector3.zero;
            }

            if (bonus.PowerUp != null)
            {
                NGUITools.SetActive(_powerUpSprite.gameObject, true);
                NGUITools.SetActive(_powerUpCountLabel.gameObject, true);

                // The sprite name is a fixed prefix plus the power-up type name, so the atlas
                // needs a sprite under that exact name.
                _powerUpSprite.spriteName = "dailyBonus" + bonus.PowerUp.Type.ToString ();

                _powerUpCountLabel.text = "+" + bonus.PowerUpCount * rewardFactor;
            }
            else
            {
                NGUITools.SetActive(_powerUpSprite.gameObject, false);
                NGUITools.SetActive(_powerUpCountLabel.gameObject, false);

                _coinSprite.transform.localPosition = Vector3.zero;
            }

            if (bonus.Coins > 0 && bonus.PowerUp != null)
            {
                NGUITools.SetActive(_plusLabel.gameObject, true);
            }
            else
            {
                NGUITools.SetActive(_plusLabel.gameObject, false);
            }
        }

        /// <summary>
        /// Get fades and moves the view, show only fades it in, and hide plays the same fade
        /// backwards.
        /// </summary>
        public void PlayGetAnimation()
        {
            _tweenAlpha.PlayForward();
            _tweenPosition.PlayForward();
        }
        
        public void PlayShowAnimation()
        {
            _tweenAlpha.PlayForward();
        }
        
        public void PlayHideAnimation()
        {
            _tweenAlpha.PlayReverse();
        }

        /// <summary>
        /// A start position of exactly zero counts as unset and is not restored, so the centring
        /// from init then stays in place.
        /// </summary>
        public void Reset()
        {
            _tweenPosition.ResetToBeginning();

            NGUITools.SetActive(_coinSprite.gameObject, false);
            NGUITools.SetActive(_powerUpSprite.gameObject, false);
            NGUITools.SetActive(_coinsCountLabel.gameObject, false);
            NGUITools.SetActive(_powerUpCountLabel.gameObject, false);
            NGUITools.SetActive(_plusLabel.gameObject, false);

            if (_coinStartPosition != Vector3.zero)
            {
                _coinSprite.transform.localPosition = _coinStartPosition;
            }
            if (_powerUpStartPosition != Vector3.zero)
            {
                _powerUpSprite.transform.localPosition = _powerUpStartPosition;
            }
        }
    }
}
