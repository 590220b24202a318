using System;
using System.IO;
using System.Text.Json.Nodes;
using Game.Tests.Support;
using UnityEngine;

namespace Game.Tests.Ops
{
    // What the ops tests read of a run: the server stand-in's counters and config, and the two
    // scenes the boot ends in.
    static class OpsRun
    {
        /// <summary>How many requests of that group (and type, when given) the server counted.</summary>
        public static int Count(GameRun run, string group, string type = null)
        {
            string path = Path.Combine(run.ServerFolder, "counters.json");
            if (!File.Exists(path))
                return 0;
            JsonNode entry;
            try
            {
                entry = JsonNode.Parse(File.ReadAllText(path))[group];
            }
            catch (Exception)
            {
                // The server is writing it; the next frame reads it again.
                return 0;
            }
            if (entry == null)
                return 0;
            JsonNode value = type == null ? entry["total"] : entry["by_type"][type];
            return value == null ? 0 : value.GetValue<int>();
        }

        /// <summary>Writes the server's config.json before the run starts (the server keeps an existing one).</summary>
        public static string NewDataFolder(string configJson)
        {
            string folder = Path.Combine(Path.GetTempPath(), "gamerun-" + Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(folder, "server"));
            if (configJson != null)
                File.WriteAllText(Path.Combine(folder, "server", "config.json"), configJson);
            return folder;
        }

        public static bool StepUntilPlay(GameRun run, float maxSeconds = 60f)
        {
            return StepUntil(run, () => run.ActiveSceneName == "(xHD) Game" || run.ActiveSceneName == "(xHD) Menu", maxSeconds);
        }

        /// <summary>Steps the run until the condition holds, accepting the first launch's GDPR consent panel as a player does.</summary>
        public static bool StepUntil(GameRun run, Func<bool> condition, float maxSeconds = 60f)
        {
            return run.StepUntil(() =>
            {
                if (condition())
                    return true;
                GameObject consent = GameObject.Find("YesButton");
                if (consent != null && consent.activeInHierarchy)
                    run.Click("YesButton");
                return false;
            }, maxSeconds);
        }
    }
}
