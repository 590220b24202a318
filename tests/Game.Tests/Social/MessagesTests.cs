using System.IO;
using Game.Tests.Support;
using Xunit;

namespace Game.Tests.Social
{
    [Collection("Engine")]
    public class MessagesTests
    {
        // Another player asked this one (the server's first player, u1) for a life; the map's news
        // button opens the messages with it, as the messages controller checked the gifts on start.
        [Fact]
        public void TheMapsNewsButtonOpensTheMessagesWithTheGiftsOtherPlayersSent()
        {
            GameRun run = SocialStart.ToMap(server => File.WriteAllText(Path.Combine(server, "gifts.json"),
                "{\"begging\":{\"u1\":{\"energy\":{\"they_asked_me\":[{\"uid\":\"u2\",\"name\":\"Anna\"}],\"granted_for_me\":[]}}},\"invited\":{}}"));
            try
            {
                run.Click("UIController/MapMenuView/NewsButton");
                run.Step(30);

                string screen = run.Screen();
                Assert.Contains("Anna asks you for a life", screen);
                Assert.Contains("Label \"Send\"", screen);
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
