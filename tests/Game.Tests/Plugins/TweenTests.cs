// Checks the DOTween stand-in on the engine stand-in's frame loop.
using DG.Tweening;
using UnityEngine;
using Xunit;

namespace Game.Tests.Plugins
{
    public class TweenTests
    {
        [Fact]
        public void ToReachesEndValueAndCallsOnCompleteOnce()
        {
            float value = 0f;
            int completed = 0;
            DOTween.To(() => value, x => value = x, 10f, 0.5f).SetEase(Ease.Linear).OnComplete(() => completed++);

            for (int i = 0; i < 3; i++)
            {
                EngineLoop.Step(0.1f);
            }

            Assert.InRange(value, 1f, 9f);
            Assert.Equal(0, completed);

            for (int i = 0; i < 10; i++)
            {
                EngineLoop.Step(0.1f);
            }

            Assert.Equal(10f, value);
            Assert.Equal(1, completed);
        }
    }
}
