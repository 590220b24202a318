// Stand-in for DOTween's Sequence: runs appended tweens one after another on its own timeline.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private readonly List<Tween> _children = new List<Tween>();
        private readonly List<float> _starts = new List<float>();

        internal Sequence()
        {
        }

        public Sequence Append(Tween t)
        {
            if (t == null || !t.active || t.isSequenced)
            {
                return this;
            }

            t.isSequenced = true;
            t.isPlaying = true;
            _children.Add(t);
            _starts.Add(duration);
            duration += t.FullDuration;
            return this;
        }

        /// <summary>
        /// Ignores loopIndex and only moves children forward, so later loops leave finished
        /// children at their end, unlike DOTween, which replays them on each Restart loop and runs
        /// them backwards on Yoyo ones.
        /// </summary>
        internal override void Goto(int loopIndex, float loopPosition)
        {
            for (int i = 0; i < _children.Count; i++)
            {
                Tween child = _children[i];
                if (!child.active || child.isComplete)
                {
                    continue;
                }

                float local = loopPosition - _starts[i];
                if (local <= child.fullPosition)
                {
                    continue;
                }

                if (local >= child.FullDuration)
                {
                    child.Complete();
                }
                else
                {
                    child.Update(local - child.fullPosition);
                }
            }
        }

        internal override void Kill()
        {
            base.Kill();
            foreach (Tween child in _children)
            {
                child.Kill();
            }
        }
    }
}
