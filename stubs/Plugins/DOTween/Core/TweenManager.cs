// Stand-in for DOTween's tween manager and its hidden DOTweenComponent: every frame the component advances the running tweens by Time.deltaTime.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    internal static class TweenManager
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static DOTweenComponent _component;

        internal static T Add<T>(T t) where T : Tween
        {
            if (_component == null)
            {
                GameObject go = new GameObject("[DOTween]");
                Object.DontDestroyOnLoad(go);
                _component = go.AddComponent<DOTweenComponent>();
            }

            _tweens.Add(t);
            return t;
        }

        internal static void Update(float deltaTime)
        {
            // Tweens made during this step start on the next frame; sequenced ones are run by their sequence.
            Tween[] running = _tweens.ToArray();
            foreach (Tween t in running)
            {
                if (t.active && !t.isSequenced)
                {
                    t.Update(deltaTime);
                }
            }

            _tweens.RemoveAll(t => !t.active || t.isSequenced);
        }

        /// <summary>
        /// Kills the running tweens whose target or id equals targetOrId; with complete they first jump to their end.
        /// </summary>
        internal static int Kill(object targetOrId, bool complete)
        {
            int count = 0;
            foreach (Tween t in _tweens.ToArray())
            {
                if (!t.active || t.isSequenced || !(targetOrId.Equals(t.target) || targetOrId.Equals(t.id)))
                {
                    continue;
                }

                if (complete)
                {
                    t.Complete();
                }

                t.Kill();
                count++;
            }

            _tweens.RemoveAll(t => !t.active);
            return count;
        }
    }

    public class DOTweenComponent : MonoBehaviour
    {
        private void Update()
        {
            TweenManager.Update(Time.deltaTime);
        }
    }
}
