using BubbleBirds5.GlobalEvents;
using UnityEngine;

namespace BubbleBirds5.View.Animation
{
    /// <summary>
    /// Drives the character's Animator from the PlayCharacterAnimation events.
    /// Each state sets the Animator trigger of the same name. FewBalls and ManyBalls are the
    /// character's lasting mood; the other states play once, and when the happy idle that follows
    /// them ends, the lasting mood is set again.
    /// </summary>
    public class BaseCharacterAnimation : MonoBehaviour
    {
        public enum StateCharacter
        {
            Start,
            ManyBalls,
            FewBalls,
            Match,
            BossShow,
            BuyBalls,
            Win,
            Lose
        }

        [SerializeField] private Animator _animator;

        private StateCharacter _mood = StateCharacter.ManyBalls;

        private void OnEnable()
        {
            GEvents.AddListener<GE_Game.PlayCharacterAnimation>(OnPlayCharacterAnimation);
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<GE_Game.PlayCharacterAnimation>(OnPlayCharacterAnimation);
        }

        private void OnPlayCharacterAnimation(GE_Game.PlayCharacterAnimation data)
        {
            if (data.state == StateCharacter.FewBalls || data.state == StateCharacter.ManyBalls)
                _mood = data.state;

            _animator.SetTrigger(data.state.ToString());
        }

        public void OnEndAnimIdleHappy()
        {
            _animator.SetTrigger(_mood.ToString());
        }
    }
}
