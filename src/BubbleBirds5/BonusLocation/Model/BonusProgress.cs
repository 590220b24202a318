/*
 * Holds one chest's progress, clamping CurrentValue to MaxValue while judging completion on the
 * unclamped value: current 12 with max 10 gives CurrentValue 10 and IsComplete true.
 */
using System;

namespace BubbleBirds5.BonusLocation.Model
{
    public struct BonusProgress
    {
        public int CurrentValue;
        public int MaxValue;
        public bool IsComplete;
        public int TargetValue;

        public BonusProgress(int current, int max, int targetVal)
        {
            TargetValue = targetVal;

            int val = Math.Min(current, max);
            CurrentValue = val;
            MaxValue = max;

            IsComplete = current >= max;
        }
    }
}
