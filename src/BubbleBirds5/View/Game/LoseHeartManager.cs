/*
 * Updates a row of heart icons: hearts up to the given index are shown and later ones hidden. The
 * heart at that index also plays a lose animation drawn above the rest.
 */
using UnityEngine;
using System.Collections;


namespace BubbleBirds5.View.Game
{
    public class LoseHeartManager:MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.Animation[] _HeartAnims;
        [SerializeField]
        private UISprite[] _Hearts;
        [SerializeField]
        private int _startDepthHeart = 8;

        int curNumberHeart;

        public void LoseHeart(int val)
        {
            curNumberHeart = val;
            if (curNumberHeart < 0)
                curNumberHeart = 0;
            // The count is clamped to 0..heart count. A value equal to the count shows every heart
            // and plays no lose animation, since no index matches it.
            if (curNumberHeart > _HeartAnims.Length)
                curNumberHeart = _HeartAnims.Length;

            StopCoroutine("ShowHeart");
            for (int i = 0; i < _HeartAnims.Length; i++)
            {
                // With three hearts and val 1, hearts 0 and 1 show and heart 2 hides, and heart 1
                // also plays HeartLose.
                StartCoroutine(ShowHeart(i, (curNumberHeart >= i), (curNumberHeart == i)));
            }
        }

        IEnumerator ShowHeart(int num, bool isShow, bool isLose)
        {
            yield return null;
            _HeartAnims[num].Play(isShow ? "FastShow" : "FastHide");
            SetLayer(num, false);
            // The lose animation starts 0.1 seconds after the fast show, with that heart one depth
            // above the others.
            yield return new WaitForSeconds(0.1f);
            if (isLose)
            {
                SetLayer(num, true);
                _HeartAnims[num].Play("HeartLose");
            }
        }

        void SetLayer(int num, bool onTop)
        {
            _Hearts[num].depth = _startDepthHeart + (onTop ? 1 : 0);
            _Hearts[num].MarkAsChanged();
        }
        
    }
}
