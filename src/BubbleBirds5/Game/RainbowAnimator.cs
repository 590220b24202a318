/*
 * Animates the rainbow bird. BlowUp, finalAnimation and match hide the bird, play the rainbow
 * particles and complete once the particles stop. Every other type completes at once.
 * StopAnimation shows the bird again.
 */
using UnityEngine;
using System.Collections;
using BubbleBirds5.SpineAnim;


namespace BubbleBirds5.Game
{
    public class RainbowAnimator : ElementAnimator
    {
        [SerializeField]
        private ParticleSystem _rainbowParticle;

        [SerializeField]
        private GameObject _bird;

        private ParamAnim _curParam = new ParamAnim();

        public class ParamAnim : ElementAnimParams
        {
            public int Point;
        }

        public override void StartAnimation(int animationType, object data)
        {
            base.StartAnimation(animationType, data);
            if (data != null)
            {
                // Non-null data replaces the stored parameters; null data keeps the earlier ones.
                _curParam = data as ParamAnim;
            }
            AnimSubTypeDefault typeAnim = ConvertAnimType(animationType);

            switch (typeAnim)
            {
                case AnimSubTypeDefault.blowUp:
                case AnimSubTypeDefault.finalAnimation:
                case AnimSubTypeDefault.match:
                    PlayRainbowAnimationWithText(_curParam.Point > 0, _curParam.Point);
                    break;
                default:
                    CompleteAnimation();
                    break;
            }
        }

        public override void StopAnimation()
        {
            base.StopAnimation();
            // The bird is shown again so that a stopped element is not left hidden from an earlier
            // rainbow.
            _bird.SetActive(true);
        }

        private void PlayRainbowAnimationWithText(bool withText, int point)
        {
            _bird.SetActive(false);
            _rainbowParticle.gameObject.SetActive(true);
            _rainbowParticle.Play(true);
            StartCoroutine(WaitingStopParticleSystem());
        }

        private IEnumerator WaitingStopParticleSystem()
        {
            // The first 0.3 seconds give the particle system time to start before it is polled.
            yield return new WaitForSeconds(0.3f);
            while (true)
            {
                // Yielding a bool makes Unity wait one frame, so the loop checks isStopped once
                // per frame until the system stops.
                yield return _rainbowParticle.isPlaying;

                if (_rainbowParticle.isStopped)
                {
                    _rainbowParticle.gameObject.SetActive(false);
                    CompleteAnimation();
                    yield break;
                }
            }
        }
    }
}
