using System;
using System.Linq;
using BubbleBirds5.Energy.Logic;
using CalveVel.Helpers.Singleton;
using CalveVel.Notifications;
using Game.Tests.Support;
using UTNotifications;
using Xunit;

namespace Game.Tests.Social
{
    [Collection("Engine")]
    public class NotificationTests
    {
        [Fact]
        public void PausingSchedulesTheRefillAndBackToGameRemindersAndResumingClearsThem()
        {
            Manager.TestReset();
            using (GameRun run = SocialStart.Start())
            {
                // Only the Instance access matters here: it makes sure the notification manager is
                // present before the pause it answers.
                PermanentSingleton<NotificationManager>.Instance.ToString();
                run.Step(2);
                PermanentSingleton<EnergyController>.Instance.Energy = 4;
                // The server clock ticks each second and the lives' timer follows it.
                run.Step(45);

                run.Pause();

                var scheduled = Manager.Instance.ScheduledNotifications;
                var refill = scheduled.Single(n => n.Id == 0);
                // With one of five lives missing, the refill is one 30-minute period less the time
                // already run off (45 frames, 1.5 s); the 5-second margin absorbs that.
                Assert.InRange(refill.TriggerInSeconds, 30 * 60 - 5, 30 * 60);
                // Ids 2 to 4 must fire at one, three and six days (86400, 259200 and 518400 s).
                Assert.Equal(new[] { 86400, 259200, 518400 },
                    scheduled.Where(n => n.Id >= 2 && n.Id <= 4).OrderBy(n => n.Id).Select(n => n.TriggerInSeconds));
                Assert.Contains(scheduled, n => n.Id == 5);
                Assert.All(scheduled, n => Assert.False(string.IsNullOrEmpty(n.Title) || string.IsNullOrEmpty(n.Text)));

                run.Resume();

                // Resuming must leave no scheduled notification at all.
                Assert.Empty(Manager.Instance.ScheduledNotifications);
            }
        }

        [Fact]
        public void TheRefillReminderComesWhenTheLastMissingLifeIsBack()
        {
            Manager.TestReset();
            using (GameRun run = SocialStart.Start())
            {
                PermanentSingleton<NotificationManager>.Instance.ToString();
                run.Step(2);
                EnergyController energy = PermanentSingleton<EnergyController>.Instance;
                energy.Energy = 2;
                run.Step(45);

                run.Pause();

                // Three lives missing: the running refill brings the first, two whole periods the rest.
                int expected = (int)energy.RemainingTimeAddEnergy.TotalSeconds + 2 * 30 * 60;
                // For example, with 1790 s left on the running timer, the reminder comes at 1790 +
                // 3600 = 5390 s.
                Assert.Equal(expected, Manager.Instance.ScheduledNotifications.Single(n => n.Id == 0).TriggerInSeconds);
            }
        }
    }
}
