using System;
using System.IO;
using BubbleBirds5.Controller;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Social
{
    [Collection("Engine")]
    public class MessagesTests
    {
        // The map scene's messages root, as the Menu scene holds it.
        const string MessagesRoot = @"{ ""name"": ""MessagesViewController"",
  ""components"": [ { ""type"": ""BubbleBirds5.Controller.MessagesViewController"", ""fields"": { ""_view"": ""@MessagesViewController/Messages"" } } ],
  ""children"": [ { ""name"": ""Messages"", ""active"": false, ""components"": [ { ""type"": ""BubbleBirds5.View.Messages.MessagesView"", ""fields"": { ""_messageItemViewPrefab"": ""res:Messages/MessageItemView"" } } ] } ] }";

        [Fact]
        public void TheMessagesOpenWithTheGiftsOtherPlayersSent()
        {
            string folder = Path.Combine(Path.GetTempPath(), "social-messages-" + Path.GetRandomFileName());
            // Another player asked this one (the server's first player, u1) for a life.
            Directory.CreateDirectory(Path.Combine(folder, "server"));
            File.WriteAllText(Path.Combine(folder, "server", "gifts.json"),
                "{\"begging\":{\"u1\":{\"energy\":{\"they_asked_me\":[{\"uid\":\"u2\",\"name\":\"Anna\"}],\"granted_for_me\":[]}}},\"invited\":{}}");
            using (GameRun run = SocialStart.Start(folder))
            {
                ObjectBuilder.Build(MessagesRoot, false);
                // The player's server session, as the push-token step makes sure of it.
                bool session = false;
                PermanentSingleton<XSFProfileManager>.Instance.GetAuthCookie(r => session = true);
                run.StepUntil(() => session, 20);
                // The gifts are checked with the server, as the controller does when it starts.
                string answer = null;
                PermanentSingleton<RequestsManager>.Instance.Check((a, o) => answer = a);
                run.StepUntil(() => answer != null, 20);

                Singleton<MessagesViewController>.Instance.Show();
                run.Step(30);

                Assert.Contains("Anna asks you for a life", run.Screen());
                run.Delete();
            }
        }
    }
}
