using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using BubbleBirds5.Encryption;
using BubbleBirds5.Logger;
using CalveVel.Helpers.FileSystem;
using CalveVel.Helpers.Singleton;
using Game.GameObjects.GameBoard.GameBoardBuilder;
using Game.Tests.Support;
using Xunit;

namespace Game.Tests.Ops
{
    // FileUpdateController (made by InitSceneBootstrapper) lists the server's Content/<version>
    // folder and downloads, into the Data folder, each file there whose kept version (the MD5 the
    // file manager recorded when it fetched the file) differs. The client keeps its *json files in
    // CryptoScript's form, so the files under Content/ are in that form. The first launch only
    // starts the timer; the check runs from the next one on.
    [Collection("Engine")]
    public class FileUpdateTests
    {
        const string Name = "LevelGeneratorConfig.json";

        [Fact]
        public void AFileMadeNewerOnTheServerIsFetchedOnTheNextStart()
        {
            string dataFolder = OpsRun.NewDataFolder(null);
            string files = Path.Combine(dataFolder, "files");
            CopyFolder(Path.Combine(GameRun.Root, "src", "Resources", "JSON"), files);
            string local = Path.Combine(dataFolder, "player", "Data", Name);

            GameRun first = GameRun.Start(dataFolder, filesFolder: files);
            try
            {
                Assert.True(OpsRun.StepUntilPlay(first), first.ActiveSceneName);
                // The generator's settings fetched from the server (no local copy): the file
                // manager keeps the copy with its version.
                File.Delete(local);
                var settings = new BoardBuilderSettingsController();
                settings.Init(PermanentSingleton<LoggerController>.Instance.Logger);
                Assert.True(first.StepUntil(() => settings.IsInitialized, 10f));
                Assert.True(File.Exists(local));
            }
            finally
            {
                first.Stop();
            }

            string newer = "[\n  { \"level\": 1, \"domain\": 2000, \"difficulty\": 2, \"mixObstacles\": true }\n]\n";
            string onServer = Path.Combine(files, "Content", "1.0.0", Name);
            File.WriteAllBytes(onServer, CryptoScript.Crypt(Encoding.UTF8.GetBytes(newer)));

            GameRun next = GameRun.Start(dataFolder, filesFolder: files);
            try
            {
                bool fetched = next.StepUntil(() => Read(local) == newer, 60f);
                Assert.True(fetched, "local copy: " + Read(local));
            }
            finally
            {
                next.Delete();
            }
        }

        // A version base the parser cannot read (zero bytes, as a write cut off by power loss leaves
        // it) is replaced by the new, shorter JSON, with none of the old bytes left after it.
        [Fact]
        public void AVersionSavedOverALongerBaseLeavesNoOldBytes()
        {
            string folder = OpsRun.NewDataFolder(null);
            string path = Path.Combine(folder, "versions.json");
            string file = Path.Combine(folder, Name);
            File.WriteAllBytes(path, new byte[200]);
            File.WriteAllText(file, "[]");

            var versions = new FileVersionManager();
            versions.Init(path);
            versions.SetFileVersion(Name, file);
            Assert.Equal(versions.GetFileVersion(Name), (string)JsonNode.Parse(File.ReadAllText(path))[Name]);
            Directory.Delete(folder, true);
        }

        // A file fetched again, as after an update on the server, is known by its newest copy's version.
        [Fact]
        public void AFileRecordedAgainKeepsItsNewVersion()
        {
            string folder = OpsRun.NewDataFolder(null);
            string file = Path.Combine(folder, Name);
            var versions = new FileVersionManager();
            versions.Init(Path.Combine(folder, "versions.json"));
            File.WriteAllText(file, "[]");
            versions.SetFileVersion(Name, file);
            File.WriteAllText(file, "[1]");
            versions.SetFileVersion(Name, file);
            Assert.Equal(Convert.ToHexString(MD5.HashData(File.ReadAllBytes(file))).ToLowerInvariant(), versions.GetFileVersion(Name));
            Directory.Delete(folder, true);
        }

        static string Read(string path)
        {
            try
            {
                return CryptoScript.Decrypt(File.ReadAllText(path));
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }
}
