using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Calvevel.Xsf.Model;
using CalveVel.Helpers.XSF;
using CalveVel.Helpers.XSF.ClientModules.Time;
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Models.Response.Error;
using Melteria.XsfClient.Modules.Authorization;
using UnityEngine;
using Xunit;

namespace Game.Tests.Server
{
    // The game's own server client (CustomXsfServer and its modules) against the in-process game
    // server: anonymous sign-in, then the server time, each carried by the frame loop.
    [Collection("Engine")]
    public class XsfClientTests
    {
        class Storage : IDataStorage
        {
            readonly Dictionary<string, string> _values = new Dictionary<string, string>();

            public string Load(string key)
            {
                string value;
                return _values.TryGetValue(key, out value) ? value : null;
            }

            public void Save(string key, string value)
            {
                _values[key] = value;
            }
        }

        class Dependencies : IXsfEditableDependencies
        {
            public string ServerUrl { get { return XSFHttpConsts.XSF_URL; } }
            public string ServerVersion { get { return string.Empty; } }
            public string AppName { get { return "bbirdsv"; } }
            public IDataStorage DataStorage { get; } = new Storage();
            public string Platform { get { return "googleplay"; } }
            public string InfinarioId { get { return "test-device"; } }
            public string AnalyticId { get { return "test-device"; } }
            public string DeviceId { get { return "test-device"; } }
            public string FacebookId { get; private set; }
            public string FacebookToken { get; private set; }
            public string XsfSid { get; private set; }
            public void UpdateFbId(string newToken) { FacebookId = newToken; }
            public void UpdateFbToken(string newToken) { FacebookToken = newToken; }
            public void UpdateXsfSid(string newToken) { XsfSid = newToken; }
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static void StepUntil(Func<bool> done)
        {
            DateTime limit = DateTime.UtcNow.AddSeconds(20);
            while (!done() && DateTime.UtcNow < limit)
            {
                EngineLoop.Step(0.02f);
                Thread.Sleep(5);
            }
        }

        [Fact]
        public void AnonymousAuthorisationThenServerTime()
        {
            EngineLoop.Reset();
            string root = Path.Combine(Path.GetTempPath(), "xsf-client-test-" + Guid.NewGuid().ToString("N"));
            var server = new GameServer.Server();
            server.Start(FreePort(), Path.Combine(root, "data"), Path.Combine(root, "files"));
            string oldUrl = XSFHttpConsts.XSF_URL;
            try
            {
                XSFHttpConsts.XSF_URL = server.BaseUrl;
                var client = new GameObject("XsfServer").AddComponent<CustomXsfServer>();
                Assert.True(client.Init(new Dependencies()));
                Assert.False(client.IsAuthorized);

                AuthorizationResponseModel auth = null;
                ResponseErrorEventArgs error = null;
                client.RunAnonymousAuthRequest(r => auth = r, e => error = e);
                StepUntil(() => auth != null || error != null);
                Assert.Null(error);
                Assert.NotNull(auth);
                Assert.StartsWith("xsfsid=", auth.SID);
                Assert.True(client.IsAuthorized);

                TimeResponseModel time = null;
                client.RunTimeRequest(r => time = r, e => error = e);
                StepUntil(() => time != null || error != null);
                Assert.Null(error);
                Assert.NotNull(time);
                Assert.InRange((time.ServerTime - DateTime.UtcNow).TotalSeconds, -60, 60);
            }
            finally
            {
                XSFHttpConsts.XSF_URL = oldUrl;
                server.Stop();
                EngineLoop.Reset();
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }
            }
        }
    }
}
