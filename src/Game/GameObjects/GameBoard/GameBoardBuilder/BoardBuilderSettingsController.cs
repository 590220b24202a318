/*
 * Loads per-level board builder settings from a JSON config fetched through the HTTP manager,
 * keeps them keyed by level number, and answers lookups. Init must be called first. It only starts
 * the request, so lookups made before the response is parsed find no entry and get zeroed
 * settings. If the fetch fails, a forced content refresh runs and the request is retried after it.
 * If the refresh also fails, an error box is shown and its OK button retries the request.
 */
namespace Game.GameObjects.GameBoard.GameBoardBuilder
{
    using System.Collections.Generic;
    using BubbleBirds5.ABTest;
    using BubbleBirds5.Settings;
    using BubbleBirds5.View.Helpers;
    using UnityEngine.Assertions;
    using Assets.Scripts.CalveVel.Download;
    using CalveVel.Download;
    using CalveVel.Helpers.Http;
    using CalveVel.Helpers.XSF;
    using CalveVel.Download.Model;
    using CalveVel.Helpers.FileSystem;
    using CalveVel.Helpers.Singleton;
    using Melteria.Logger.Logic.LogProvider;

    public sealed class BoardBuilderSettingsController : IBoardBuilderSettingsController
    {
        private CustomLogProvider _logger;
        /// <summary>
        /// Filled only by ParseConfig. It holds at most one entry per positive level number.
        /// </summary>
        private readonly Dictionary<int, BoardBuliderLevelSettings> _configsDictionary = new Dictionary<int, BoardBuliderLevelSettings>();

        /// <summary>
        /// Becomes true after a config array has been parsed. If the response cannot be parsed, it
        /// stays false.
        /// </summary>
        public bool IsInitialized { get; private set; }

        public void Init(CustomLogProvider logger)
        {
            _logger = logger;
            GetConfig();
        }

        public BoardBuliderLevelSettings GetLevelSettings(int levelNumber)
        {
            // Returns zeroed settings for every level when no AB test controller exists or the
            // difficulty divider equals 1. A stored entry is returned only when neither condition
            // holds.
            if (!PermanentSingleton<ABTestController>.Exist || ABTestController.Parametres.GetMinDifficultyDivider() == 1)
                return new BoardBuliderLevelSettings(0, 0, 0, false);

            if (_configsDictionary.ContainsKey(levelNumber))
            {
                _logger.LogFormat(this, "Base level {0} settings: domain = {1}, difficulty = {2}", levelNumber, _configsDictionary[levelNumber].DomainSize, _configsDictionary[levelNumber].Difficulty);
                return _configsDictionary[levelNumber];
            }
            else
                return new BoardBuliderLevelSettings(0, 0, 0, false);
        }

        public bool IsLevelEditable(int levelNumber)
        {
            // Mirrors the gate in GetLevelSettings, but here it checks for null Parametres instead
            // of a missing controller. A level counts as editable only when it has a stored entry.
            if (ABTestController.Parametres == null || ABTestController.Parametres.GetMinDifficultyDivider() == 1)
            {
                return false;
            }

            return _configsDictionary.ContainsKey(levelNumber);
        }

        private void GetConfig()
        {
            PermanentSingleton<XSFHttpManager>.Instance.GetFileAsString("LevelGeneratorConfig.json", OnConfigReceived, null, FileRequestMode.Normal);
        }

        private void OnConfigReceived(HttpResult result)
        {
            if (result.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                ParseConfig(result.ResponseString);
            }
            else
            {
                _logger.LogErrorFormat(this, "No settings received! {0}", result.ResponseException.Message);
                // OnForсeReGetComplete calls GetConfig again once this refresh succeeds.
                PermanentSingleton<ContentController>.Instance.ForseGetContent(0, OnForсeReGetComplete, null);
            }
        }

        private void ParseConfig(string configString)
        {
            var json = Boomlagoon.JSON.JSONArray.Parse(configString);
            if (json == null)
            {
                _logger.LogErrorFormat(this, "Settings could not be parsed! {0}", configString);
                return;
            }
            foreach (var objectValue in json)
            {
                var jsonObject = objectValue.Obj;
                var level = -1;
                var domain = 0f;
                var difficulty = 0;
                var mix = false;

                try
                {
                    // Domain is stored in thousandths and truncated to an integer first. For
                    // example, 1500.7 becomes 1500 and then 1.5.
                    domain = (int)jsonObject.GetNumber(BoardBuilderConsts.DOMAIN_KEY) / 1000f;
                    difficulty = (int)jsonObject.GetNumber(BoardBuilderConsts.DIFFICULTY_KEY);
                    mix = jsonObject.GetBoolean(BoardBuilderConsts.OBSTACLE_MIX_KEY);
                    // Level is read last, so an exception on any earlier key leaves it at -1. The
                    // empty catch then lets the check below drop that entry.
                    level = (int)jsonObject.GetNumber(BoardBuilderConsts.LEVEL_NUMBER_KEY);
                }
                catch { }

                // For duplicate level numbers the first entry wins, and level 0 or below is
                // skipped.
                if (level > 0 && !_configsDictionary.ContainsKey(level))
                {
                    // The constructor takes colorsCount before difficulty, so colorsCount is 0 for
                    // every parsed level.
                    _configsDictionary.Add(level, new BoardBuliderLevelSettings(domain, 0, difficulty, mix));
                }
            }

            InvokeCallback(true);
        }

        private void InvokeCallback(bool result)
        {
            IsInitialized = result;
            if (!result)
            {
                PermanentSingleton<ContentController>.Instance.ForseGetContent(0, OnForсeReGetComplete, null);
            }
        }

        private void OnForсeReGetComplete(IContentProcessResult result, object responseObject)
        {
            if (result.State == ProcessResultState.Ok)
                GetConfig();
            else
                MessageBox.Show(GameplaySettings.Messages.MsgUnableSaveFile
                              , MessageBox.ShowType.onTop
                              , MessageBox.MessageBoxIcon.Error
                              , MessageBox.MessageBoxButtons.Ok
                              , OnOkButtonClick
                              , null
                              , MessageBox.ErrorPopupType.FileSaveError);
        }

        private void OnOkButtonClick(MessageBox.DialogResult arg1, object arg2)
        {
            GetConfig();
        }
    }

    /// <summary>
    /// Settings for one level. A default instance and the zeroed fallback both mean the level has
    /// no generated settings.
    /// </summary>
    public struct BoardBuliderLevelSettings
    {
        public readonly float DomainSize;
        public readonly int Difficulty;
        public readonly int ColorsCount;
        public readonly bool MixObstacles;

        public BoardBuliderLevelSettings(float domainSize, int colorsCount, int difficulty, bool mixObstacles)
        {
            DomainSize = domainSize;
            ColorsCount = colorsCount;
            Difficulty = difficulty;
            MixObstacles = mixObstacles;
        }
    }
}
