/*
 * Displays one threshold star on a score bar and switches its sprite between On and Off variants
 * by rewriting the suffix of the sprite name. The owning bar sets TargetPercent and TargetStars,
 * then flips Active as progress crosses the threshold.
 */
using UnityEngine;

namespace BubbleBirds5.View.Game.Controls
{
    public class StarViewItem : MonoBehaviour
    {
        [SerializeField] private UISprite _starSprite;

        public float _targetPercent;

        private int _targetStars;
        
        private bool _active = true;
        
        public bool Active
        {
            get { return _active; }
            set
            {
                _active = value;
                // The old suffix is stripped before the new one is appended, so starOn becomes
                // starOff instead of starOnOff. A suffix is stripped only when at least one
                // character comes before it, and Off is checked before On.
                var idx = _starSprite.spriteName.LastIndexOf("Off");
                if (idx > 0)
                {
                    _starSprite.spriteName = _starSprite.spriteName.Substring(0, idx);
                }
                else
                {
                    idx = _starSprite.spriteName.LastIndexOf("On");
                    if (idx > 0)
                    {
                        _starSprite.spriteName = _starSprite.spriteName.Substring(0, idx);
                    }
                }
                _starSprite.spriteName += !_active ? "Off" : "On";
            }
        }

        public float TargetPercent
        {
            get { return _targetPercent; }
            set
            {
                _targetPercent = value;
            }
        }

        public int TargetStars
        {
            get { return _targetStars; }
            set
            {
                _targetStars = value;
            }
        }

        public void Refresh()
        {
            if (_starSprite != null)
            {
                _starSprite.MarkAsChanged();
                NGUITools.MarkParentAsChanged(this.gameObject);
            }
        }
    }
}
