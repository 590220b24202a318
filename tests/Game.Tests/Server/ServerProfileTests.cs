using System.Collections.Generic;
using Boomlagoon.JSON;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using CalveVel.Notifications;
using Game.Tests.Support;
using UnityEngine;
using Xunit;

namespace Game.Tests.Server
{
    // The server profile across launches: what the booted game's profile client saves under
    // "push_tokens" (the push token list, in the form PushTokenController sends it) is what the
    // next launch on the same install and server reads back.
    [Collection("Engine")]
    public class ServerProfileTests
    {
        [Fact]
        public void ProfileValueSavedInOneLaunchIsReadBackInTheNext()
        {
            EngineLoop.Reset();
            GameRun run = GameRun.Start();
            try
            {
                Assert.True(run.Boot());
                JSONArray tokens = new JSONArray();
                tokens.Add(new JSONValue(PermanentSingleton<NotificationManager>.Instance.TokenData.GetData()));
                string saved = null;
                PermanentSingleton<XSFProfileManager>.Instance.SetProfileValue(new Dictionary<string, object> { { "push_tokens", tokens.ToString() } }, r => saved = r.ResponseString, null);
                Assert.True(run.StepUntil(() => saved != null, 10));
                run.Stop();

                run = GameRun.Start(run.DataFolder);
                Assert.True(run.Boot());
                string read = null;
                PermanentSingleton<XSFProfileManager>.Instance.GetProfileValue(new List<string> { "push_tokens" }, r => read = r.ResponseString, null);
                Assert.True(run.StepUntil(() => read != null, 10));
                JSONObject answer = JSONObject.Parse(read);
                Assert.Equal("ok", answer.GetString("msg"));
                Assert.Equal(tokens.ToString(), answer.GetArray("op_list")[0].Obj.GetString("result"));
            }
            finally
            {
                run.Delete();
            }
        }
    }
}
