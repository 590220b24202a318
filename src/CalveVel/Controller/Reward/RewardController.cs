/*
 * Creates a single instance lazily under a lock and applies a reward by handing it to the given
 * applier. The virtual method and protected constructor let a subclass change how rewards are
 * applied.
 */
using CalveVel.Model.Rewards;

namespace CalveVel.Controller.Reward {
    public class RewardController {
        private static RewardController _instance;
        private static object _lockObj = new object();

        protected RewardController () { }
        public static RewardController Instance {
            get {
                lock (_lockObj) {
                    if (_instance == null) {
                        _instance = new RewardController();
                    }
                }
                
                return _instance;
            }
        }

        public virtual void ApplyReward (IRewardApplier applier, IReward reward) {
            applier.ApplyReward(reward);
        }
    }
}
