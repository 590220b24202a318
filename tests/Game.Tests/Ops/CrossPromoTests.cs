using Game.Tests.Support;
using Xunit;

namespace Game.Tests.Ops
{
    // InitializeManager.LoadMaterials starts the cross-promo manager (UCPManager.CrossPromoInit):
    // it authorises with the cross-promo service and asks for its campaigns (none here).
    [Collection("Engine")]
    public class CrossPromoTests
    {
        [Fact]
        public void TheBootStartsTheCrossPromoManager()
        {
            GameRun run = GameRun.Start();
            try
            {
                bool asked = OpsRun.StepUntil(run, () => OpsRun.Count(run, "ucp", "campaigns") > 0, 90f);
                Assert.True(asked, "no campaigns request; scene " + run.ActiveSceneName);
                Assert.True(OpsRun.Count(run, "ucp", "authorization") > 0);
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
