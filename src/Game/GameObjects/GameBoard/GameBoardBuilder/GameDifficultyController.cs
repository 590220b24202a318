/*
 * Adapts each level's generator domain size to the player's results and keeps that state in
 * PlayerPrefs between sessions. Init creates the settings controller, restores the stored
 * modifiers, win chain and expected level, subscribes to round-end and ConnectToFacebook events,
 * checks whether the long-absence modifier applies, and then re-syncs the expected level with the
 * provider's last level. Reset unsubscribes and saves. Each round end first updates the win chain
 * and may shrink the next level's domain, then records the current level's modifier for analytics,
 * then grows or clears that modifier. GetLevelSettings and GetGeneratorAnalyticsData read the
 * shared dictionary of modifiers, which are stored in thousandths of a domain unit. Modifiers are
 * applied and adjusted only for levels that the settings controller reports as editable.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using BubbleBirds5.ABTest;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using static BubbleBirds5.GlobalEvents.GE_Game;
using BubbleBirds5.Model.Level;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using Melteria.Logger.Logic.LogProvider;
using PlayerPrefs = UnityEngine.PlayerPrefs;

namespace Game.GameObjects.GameBoard.GameBoardBuilder
{
    /// <inheritdoc />
    public sealed class GameDifficultyController : IGameDifficultyController
    {
        /// <inheritdoc />
        public bool IsInitialized => _settingsController.IsInitialized;

        /// <summary>
        /// Ожидаемый уровень игрока и число попыток на нём
        /// </summary>
        private KeyValuePair<int, int> _expectedLevel;

        /// <summary>
        /// Модификаторы сложности уровней
        /// </summary>
        private readonly Dictionary<int, LevelDifficultyStruct> _levelComplicationDictionary =
            new Dictionary<int, LevelDifficultyStruct>();

        /// <summary>
        /// Created in Init. It decides which levels are editable and supplies their base settings,
        /// and IsInitialized forwards to it, so nothing here works before Init.
        /// </summary>
        private IBoardBuilderSettingsController _settingsController;
        /// <summary>
        /// Counts consecutive first-attempt wins on the expected level. It is restored from and
        /// saved to PlayerPrefs. It is reset to 0 by a loss or a retry on that level, or by a
        /// mismatch found in CheckChainConsistency.
        /// </summary>
        private int _winChainLength;
        private float _difficulty;
        private ILevelInfoProvider _levelInfoProvider;
        /// <summary>
        /// Set once in Init when at least SIMPLICITY_DAYS_COUNT days have passed since the previous
        /// launch. While it is set, each loss on _modificationTarget adds the fixed third step
        /// instead of following the lose-chain rules.
        /// </summary>
        private bool _modificationEnabled;
        /// <summary>
        /// The expected level restored from PlayerPrefs, assigned only when the modifier is on and
        /// that level is editable. Otherwise it keeps its default 0.
        /// </summary>
        private int _modificationTarget;
        /// <summary>
        /// The current level's modifier in thousandths, captured at the last round end before
        /// AjustCurrentLevelDifficulty changed it. It is a single value shared by all levels and is
        /// overwritten at every round end.
        /// </summary>
        private float _previousDiffMod;
        private CustomLogProvider _logger;

        /// <inheritdoc />
        public void Init(ILevelInfoProvider levelInfoProvider, CustomLogProvider logger)
        {
            _levelInfoProvider = levelInfoProvider;
            _logger = logger;
            // The settings controller is built here, so every settings lookup and IsInitialized
            // depend on Init having run first.
            _settingsController = new BoardBuilderSettingsController();
            _settingsController.Init(logger);

            // Logs the test group: a divider of 1 is labelled a, -1 is labelled b, and any other
            // value is labelled c.
            _logger.LogFormat(this, "{1}Init, current test group = {0}{2}",
                ABTestController.Parametres.GetMinDifficultyDivider() == 1 ? "a" :
                ABTestController.Parametres.GetMinDifficultyDivider() == -1 ? "b" : "c", GameDifficultyConsts.LOG_COLOR_1,
                GameDifficultyConsts.LOG_COLOR_END);

            // The order matters. Restoring fills _expectedLevel, which CheckDifficultyModifier
            // uses as its target, before CheckChainConsistency replaces it with the provider's
            // last level and zero attempts.
            RestoreDifficultyParams();
            GEvents.AddListener<EndRoundGame>(OnLevelComplete);
            GEvents.AddListener<ConnectToFacebook>(OnConnectFB);
            CheckDifficultyModifier();
            CheckChainConsistency();
        }

        /// <inheritdoc />
        public void Reset()
        {
            // Removes the two handlers added in Init, then writes the in-memory state. This is the
            // only place the state is saved.
            GEvents.RemoveListener<EndRoundGame>(OnLevelComplete);
            GEvents.RemoveListener<ConnectToFacebook>(OnConnectFB);
            SaveDifficultyParams();
        }

        /// <inheritdoc />
        public BoardBuliderLevelSettings GetLevelSettings(int levelNumber)
        {
            var settings = _settingsController.GetLevelSettings(levelNumber);
            // A non-editable level gets its base settings unchanged, and no dictionary entry is
            // created for it.
            if (_settingsController.IsLevelEditable(levelNumber) == false)
            {
                return settings;
            }
            CheckLevelExistsInDict(levelNumber);
            // Only the domain size changes. The modifier is in thousandths, so a base of 3.0 with
            // a modifier of -400 gives 2.6. Colour count, difficulty and obstacle mixing are
            // copied as they are.
            settings = new BoardBuliderLevelSettings(
                settings.DomainSize + _levelComplicationDictionary[levelNumber].DomainModifier / 1000f,
                settings.ColorsCount, settings.Difficulty, settings.MixObstacles);
            _logger.LogFormat(this, "{3}Modified level {0} settings: domain = {1}, difficulty = {2}{4}", levelNumber,
                settings.DomainSize, settings.Difficulty, GameDifficultyConsts.LOG_COLOR_1,
                GameDifficultyConsts.LOG_COLOR_END);
            return settings;
        }

        /// <summary>
        /// Builds the analytics snapshot for a level. Apart from adding a zero entry for an
        /// editable level, it changes no stored state.
        /// </summary>
        public GeneratorAnalyticsData GetGeneratorAnalyticsData(int levelNumber, bool getPreviousDiffMod)
        {
            bool editable = _settingsController.IsLevelEditable(levelNumber);

            if (editable)
            {
                // Creating the entry first lets the indexer reads below run without a missing-key
                // exception.
                CheckLevelExistsInDict(levelNumber);
            }

            BoardBuliderLevelSettings settings = _settingsController.GetLevelSettings(levelNumber);
            float domain = settings.DomainSize;

            if (_settingsController.IsLevelEditable(levelNumber))
            {
                // When getPreviousDiffMod is true, this uses _previousDiffMod, the value from the
                // most recent round end whatever level that was, instead of the level's current
                // modifier. After a win, the current modifier has already been reset to 0.
                domain += getPreviousDiffMod
                    ? _previousDiffMod / 1000f
                    : _levelComplicationDictionary[levelNumber].DomainModifier / 1000f;
            }

            // Reports the base and adjusted domain, the global win chain, the level's lose chain
            // (0 for non-editable levels) and the base difficulty.
            return new GeneratorAnalyticsData(editable, settings.DomainSize, domain, _winChainLength,
                !editable ? 0 : _levelComplicationDictionary[levelNumber].LoseChainLength, settings.Difficulty);
        }

        /// <summary>
        /// Проверка состояния модификатора
        /// </summary>
        private void CheckDifficultyModifier()
        {
            var previousSessionDate = GameDifficultyModifier.Instance.GetPreviousLaunchDate();
            // GetPreviousLaunchDate returns the current time when no date is stored, which gives 0
            // days, so the modifier stays off on a first launch. A stored date-only value counts
            // from its midnight.
            _modificationEnabled =
                (DateTime.Now - previousSessionDate).TotalDays >= GameDifficultyConsts.SIMPLICITY_DAYS_COUNT;

            // The target is the level restored as expected, not the provider's last level, because
            // CheckChainConsistency has not run yet.
            if (_modificationEnabled && _settingsController.IsLevelEditable(_expectedLevel.Key))
            {
                _modificationTarget = _expectedLevel.Key;

                CheckLevelExistsInDict(_modificationTarget);

                LevelDifficultyStruct levelDifficulty = _levelComplicationDictionary[_modificationTarget];

                // A negative modifier on the target is cleared to 0 at launch, keeping its lose
                // chain and step, so the target starts again from its base domain size.
                if (levelDifficulty.DomainModifier < 0)
                {
                    SetDifficultyValue(_modificationTarget, new LevelDifficultyStruct(0,
                        _levelComplicationDictionary[_modificationTarget].LoseChainLength,
                        _levelComplicationDictionary[_modificationTarget].DomainModifierStep));
                }

                _logger.LogFormat(this, "{2}Difficulty modifier {0}, modificationTarget = {1}{3}", _modificationEnabled,
                    _modificationTarget, GameDifficultyConsts.LOG_COLOR_1, GameDifficultyConsts.LOG_COLOR_END);
            }
            else
            {
                _logger.LogFormat(this, "{2}Difficulty modifier {0}, modificationTarget = {1}{3}", _modificationEnabled,
                    _modificationTarget, GameDifficultyConsts.LOG_COLOR_1, GameDifficultyConsts.LOG_COLOR_END);
            }
        }

        /// <summary>
        /// Записать параметры сложности в PlayerPrefs
        /// </summary>
        private void SaveDifficultyParams()
        {
            _logger.LogFormat(this, "{0}Save difficulty params{1}", GameDifficultyConsts.LOG_COLOR_1,
                GameDifficultyConsts.LOG_COLOR_END);

            // With an empty dictionary neither string key is written, so whatever was stored
            // earlier stays in PlayerPrefs.
            if (_levelComplicationDictionary.Count > 0)
            {
                string valueString = string.Empty;
                string stepString = string.Empty;

                foreach (KeyValuePair<int, LevelDifficultyStruct> values in _levelComplicationDictionary)
                {
                    // Modifiers are whole thousandths, so the 0.01 check keeps every nonzero
                    // modifier. Entries with a zero modifier and zero lose chain are dropped
                    // together with their steps, which keeps each step at the same index as its
                    // triple.
                    if (Mathf.Abs(values.Value.DomainModifier) > 0.01f || values.Value.LoseChainLength != 0)
                    {
                        _logger.LogFormat(this, "{4} -- save level {0}, domain mod {1}, lose chain {2}, step {3}{5}",
                            values.Key, values.Value.DomainModifier / 1000f, values.Value.LoseChainLength,
                            values.Value.DomainModifierStep / 1000f, GameDifficultyConsts.LOG_COLOR_1,
                            GameDifficultyConsts.LOG_COLOR_END);

                        // Builds flat level,modifier,loseChain triples. For level 5 (-400, 0, step
                        // 200) and level 7 (500, 2, step 200), the results are [5,-400,0,7,500,2]
                        // and [200,200]. RestoreDifficultyParams parses these back with
                        // JSONArray.Parse.
                        valueString =
                            $"{valueString}{(!string.IsNullOrEmpty(valueString) ? "," : string.Empty)}{values.Key},{values.Value.DomainModifier},{values.Value.LoseChainLength}";

                        stepString =
                            $"{stepString}{(!string.IsNullOrEmpty(stepString) ? "," : string.Empty)}{values.Value.DomainModifierStep}";
                    }
                    else
                    {
                        _logger.LogFormat(this,
                            "{4} -- save level {0}, domain mod {1}, lose chain {2}, step {3} - NOT SAVED{5}",
                            values.Key, values.Value.DomainModifier / 1000f, values.Value.LoseChainLength,
                            values.Value.DomainModifierStep / 1000f, GameDifficultyConsts.LOG_COLOR_1,
                            GameDifficultyConsts.LOG_COLOR_END);
                    }
                }

                valueString = $"[{valueString}]";
                stepString = $"[{stepString}]";

                PlayerPrefs.SetString(GameDifficultyConsts.DIFFICULTY_PREF_KEY, valueString);
                PlayerPrefs.SetString(GameDifficultyConsts.DIFFICULTY_STEP_PREF_KEY, stepString);
            }

            // These three values are written on every save, even when the dictionary is empty.
            PlayerPrefs.SetInt(GameDifficultyConsts.WIN_CHAIN_PREF_KEY, _winChainLength);
            PlayerPrefs.SetInt(GameDifficultyConsts.EXP_LEVEL_NUMBER_PREF_KEY, _expectedLevel.Key);
            PlayerPrefs.SetInt(GameDifficultyConsts.EXP_LEVEL_ATTEMPTS_PREF_KEY, _expectedLevel.Value);
        }

        /// <summary>
        /// Прочитать параметры сложности из PlayerPrefs
        /// </summary>
        private void RestoreDifficultyParams()
        {
            _logger.LogFormat(this, "{0}Restore difficulty params{1}", GameDifficultyConsts.LOG_COLOR_1,
                GameDifficultyConsts.LOG_COLOR_END);

            JSONArray Json = null;
            if (PlayerPrefs.HasKey(GameDifficultyConsts.DIFFICULTY_STEP_PREF_KEY))
            {
                try
                {
                    // If the step array is missing or cannot be parsed, Json stays null and the
                    // failure is swallowed. Every restored level then gets the default step.
                    Json = JSONArray.Parse(PlayerPrefs.GetString(GameDifficultyConsts.DIFFICULTY_STEP_PREF_KEY));
                }
                catch
                {
                }
            }

            if (PlayerPrefs.HasKey(GameDifficultyConsts.DIFFICULTY_PREF_KEY))
            {
                try
                {
                    var jsonArr = JSONArray.Parse(PlayerPrefs.GetString(GameDifficultyConsts.DIFFICULTY_PREF_KEY));

                    // Stored steps are used only when the step array has exactly one value per
                    // triple. Otherwise every level falls back to SIMPLICITY_INCREASE_STEP_1.
                    var isSyncedArrayLength = Json != null && jsonArr.Length / 3 == Json.Length;

                    for (int i = 0; i < jsonArr.Length; i += 3)
                    {
                        // JSON numbers are cast to int, so any fractional part is truncated.
                        int level = (int) jsonArr[i].Number;
                        var levelDiff = new LevelDifficultyStruct(
                            (int) jsonArr[i + 1].Number,
                            (int) jsonArr[i + 2].Number,
                            isSyncedArrayLength ? (int) Json[i / 3].Number : GameDifficultyConsts.SIMPLICITY_INCREASE_STEP_1);

                        _logger.LogFormat(this, "{4} -- restore level {0}, domain mod {1}, lose chain {2}, domain step {3}{5}",
                            level, levelDiff.DomainModifier / 1000f, levelDiff.LoseChainLength, levelDiff.DomainModifierStep / 1000f,
                            GameDifficultyConsts.LOG_COLOR_1, GameDifficultyConsts.LOG_COLOR_END);

                        SetDifficultyValue(level, levelDiff);
                    }
                }
                catch
                {
                    // Any failure while reading the triples is logged together with the raw stored
                    // string. Levels set before the failure stay in the dictionary.
                    _logger.LogErrorFormat(this, "{1}Restore difficulty params FAILED: {0}{2}",
                        PlayerPrefs.GetString(GameDifficultyConsts.DIFFICULTY_PREF_KEY), GameDifficultyConsts.LOG_COLOR_1, GameDifficultyConsts.LOG_COLOR_END);
                }
            }

            if (PlayerPrefs.HasKey(GameDifficultyConsts.WIN_CHAIN_PREF_KEY))
            {
                // Without a stored key, the win chain keeps its current value, which is 0 on a new
                // controller.
                _winChainLength = PlayerPrefs.GetInt(GameDifficultyConsts.WIN_CHAIN_PREF_KEY);
                _logger.LogFormat(this, "{1}Restore winChain {0}{2}", _winChainLength, GameDifficultyConsts.LOG_COLOR_1,
                    GameDifficultyConsts.LOG_COLOR_END);
            }

            // Missing keys give an expected level of 0 with 0 attempts.
            int expectedNumber = 0;
            int expectedAttempt = 0;
            if (PlayerPrefs.HasKey(GameDifficultyConsts.EXP_LEVEL_NUMBER_PREF_KEY))
            {
                expectedNumber = PlayerPrefs.GetInt(GameDifficultyConsts.EXP_LEVEL_NUMBER_PREF_KEY);
            }

            if (PlayerPrefs.HasKey(GameDifficultyConsts.EXP_LEVEL_ATTEMPTS_PREF_KEY))
            {
                expectedAttempt = PlayerPrefs.GetInt(GameDifficultyConsts.EXP_LEVEL_ATTEMPTS_PREF_KEY);
            }

            _expectedLevel = new KeyValuePair<int, int>(expectedNumber, expectedAttempt);
            _logger.LogFormat(this, "{1}Restore expectedLevelNumber {0}{2}", _expectedLevel.Key,
                GameDifficultyConsts.LOG_COLOR_1, GameDifficultyConsts.LOG_COLOR_END);
        }

        private void OnConnectFB(ConnectToFacebook eventParams)
        {
            // Reruns the check that Init performs, so the win chain is cleared if the provider's
            // last level no longer matches the expected level.
            CheckChainConsistency();
        }

        private void CheckChainConsistency()
        {
            // For example, an expected level of 12 with a reported last level of 15 resets the
            // chain to 0.
            if (_expectedLevel.Key != _levelInfoProvider.GetLastLevelNumber())
            {
                _winChainLength = 0;
                _logger.LogFormat(this, "{2}Win chain consistency broken, expected = {0}, last = {1}, win chain RESET{3}", _expectedLevel,
                    _levelInfoProvider.GetLastLevelNumber(), GameDifficultyConsts.LOG_COLOR_1, GameDifficultyConsts.LOG_COLOR_END);
            }

            // Always resyncs to the provider's last level with 0 attempts, even when the two
            // matched, so any attempt count from before this call is dropped.
            _expectedLevel = new KeyValuePair<int, int>(_levelInfoProvider.GetLastLevelNumber(), 0);
        }

        /// <summary>
        /// Регистрация прохождения уровня
        /// </summary>
        private void OnLevelComplete(EndRoundGame eventParams)
        {
            var currentLevel = _levelInfoProvider.GetCurrentLevelNumber();

            _logger.LogFormat(this, "{4}Level {0} {1} (expected {2}, last {3}){5}", currentLevel,
                eventParams.isWin ? "complete" : "failed", _expectedLevel, _levelInfoProvider.GetLastLevelNumber(),
                GameDifficultyConsts.LOG_COLOR_1, GameDifficultyConsts.LOG_COLOR_END);

            // This must run first. It reads _expectedLevel before that value advances, and it
            // updates the win chain and the attempt count.
            AjustNextLevelDifficulty(currentLevel, eventParams.isWin);

            // Captured between the two adjustments. The next-level step touches only currentLevel
            // + 1, so this is the modifier the round was played with, before
            // AjustCurrentLevelDifficulty grows or clears it.
            _previousDiffMod = _settingsController.IsLevelEditable(currentLevel)
                ? _levelComplicationDictionary[currentLevel].DomainModifier
                : 0;

            AjustCurrentLevelDifficulty(currentLevel, eventParams.isWin);

            // Only a win on the expected level moves the expectation to the next level with 0
            // attempts. A win on any other level leaves it where it is.
            if (currentLevel == _expectedLevel.Key && eventParams.isWin)
            {
                _expectedLevel = new KeyValuePair<int, int>(_expectedLevel.Key + 1, 0);
            }
        }

        /// <summary>
        /// Регулировка сложности текущего уровня
        /// </summary>
        private void AjustCurrentLevelDifficulty(int currentLevel, bool isWin)
        {
            if (_settingsController.IsLevelEditable(currentLevel))
            {
                CheckLevelExistsInDict(currentLevel);

                if (!isWin)
                {
                    // The lose chain counts losses on this level since its last win. The new count
                    // is compared below with the level's base difficulty.
                    var loseChainLength = _levelComplicationDictionary[currentLevel].LoseChainLength + 1;
                    var domainModifier = _levelComplicationDictionary[currentLevel].DomainModifier;

                    // The long-absence target gets a flat +500 per loss, whatever the chain
                    // length.
                    if (_modificationEnabled && currentLevel == _modificationTarget)
                    {
                        domainModifier += GameDifficultyConsts.SIMPLICITY_INCREASE_STEP_3;
                    }
                    else
                    {
                        // While the chain is shorter than the difficulty, each loss adds the
                        // level's step, with a minimum of 200. Example with difficulty 3, modifier
                        // -1200 and step 400: the losses give -800, then -400; on the third loss
                        // the chain equals the difficulty, so the negative value is cleared to 0;
                        // a fourth loss adds 500.
                        if (_settingsController.GetLevelSettings(currentLevel).Difficulty > loseChainLength)
                        {
                            domainModifier += Math.Max(_levelComplicationDictionary[currentLevel].DomainModifierStep,
                                GameDifficultyConsts.SIMPLICITY_INCREASE_STEP_1);
                        }
                        else if (_settingsController.GetLevelSettings(currentLevel).Difficulty == loseChainLength)
                        {
                            if (domainModifier < 0)
                            {
                                domainModifier = 0;
                            }
                            else
                            {
                                domainModifier += GameDifficultyConsts.SIMPLICITY_INCREASE_STEP_2;
                            }
                        }
                        else
                        {
                            domainModifier += GameDifficultyConsts.SIMPLICITY_INCREASE_STEP_2;
                        }
                    }

                    // Caps the result at the base domain size in thousandths, so a loss can at
                    // most double the domain. A base of 0.8 caps the modifier at 800.
                    if (domainModifier >
                        _settingsController.GetLevelSettings(currentLevel).DomainSize * 1000)
                    {
                        domainModifier =
                            (int)(_settingsController.GetLevelSettings(currentLevel).DomainSize * 1000);
                    }

                    _logger.LogFormat(this,
                        "{5}Current level {0} domain modifier ajusted from {1} to {2}, step = {4}, level lose chain length = {3}{6}",
                        currentLevel, _levelComplicationDictionary[currentLevel].DomainModifier / 1000f,
                        domainModifier / 1000f, loseChainLength,
                        _levelComplicationDictionary[currentLevel].DomainModifierStep / 1000f, GameDifficultyConsts.LOG_COLOR_1,
                        GameDifficultyConsts.LOG_COLOR_END);

                    SetDifficultyValue(currentLevel, new LevelDifficultyStruct(domainModifier, loseChainLength,
                        _levelComplicationDictionary[currentLevel].DomainModifierStep));
                }
                else
                {
                    _logger.LogFormat(this,
                        "{2}Current level {0} domain modifier reset from {1} to 0, level lose chain reset{3}",
                        currentLevel, _levelComplicationDictionary[currentLevel].DomainModifier / 1000f,
                        GameDifficultyConsts.LOG_COLOR_1, GameDifficultyConsts.LOG_COLOR_END);

                    // A win clears the modifier, the lose chain and the step. A later loss then
                    // uses the minimum step of 200.
                    SetDifficultyValue(currentLevel, new LevelDifficultyStruct(0, 0, 0));
                }
            }
            else
            {
                _logger.LogFormat(this, "{1}Current level {0} is not ajusted{2}", currentLevel,
                    GameDifficultyConsts.LOG_COLOR_1, GameDifficultyConsts.LOG_COLOR_END);
            }
        }

        /// <summary>
        /// Регулировка сложности следующего уровня
        /// </summary>
        private void AjustNextLevelDifficulty(int currentLevel, bool isWin)
        {
            // Only rounds on the expected level count toward the win chain. Rounds on other levels
            // change neither the chain nor the attempt count.
            if (currentLevel == _expectedLevel.Key)
            {
                // The chain grows only on a first-attempt win. A loss, or a win after earlier
                // losses, resets it to 0.
                if (isWin && _expectedLevel.Value == 0)
                {
                    _winChainLength++;
                }
                else
                {
                    _winChainLength = 0;
                }

                if (!isWin)
                {
                    // Counts the failed attempt, so a later win on this level resets the chain
                    // instead of extending it.
                    _expectedLevel = new KeyValuePair<int, int>(currentLevel, _expectedLevel.Value + 1);
                }

                _logger.LogFormat(this, "{1}Win chain length = {0}{2}", _winChainLength, GameDifficultyConsts.LOG_COLOR_1,
                    GameDifficultyConsts.LOG_COLOR_END);

                // A chain above 0 here means this round was a first-attempt win, so the next
                // level's domain is reduced.
                if (_winChainLength > 0)
                {
                    int levelNumber = currentLevel + 1;

                    if (_settingsController.IsLevelEditable(levelNumber))
                    {
                        CheckLevelExistsInDict(levelNumber);

                        // The new step is sized so the reduction is undone over as many losses as
                        // the next level's difficulty. See AjustModifierStep.
                        var domainForChange = CalculateNewDifficulty(levelNumber);
                        SetDifficultyValue(levelNumber,
                            new LevelDifficultyStruct(domainForChange,
                                _levelComplicationDictionary[levelNumber].LoseChainLength,
                                AjustModifierStep(domainForChange,
                                    _settingsController.GetLevelSettings(levelNumber).Difficulty)));

                        _logger.LogFormat(this,
                            "{5}Level {0} domain mod ajusted from {1} to {2}, level lose chain length = {3}, dif step = {4}{6}",
                            levelNumber, _levelComplicationDictionary[levelNumber].DomainModifier / 1000f,
                            domainForChange / 1000f, _levelComplicationDictionary[levelNumber].LoseChainLength,
                            _levelComplicationDictionary[levelNumber].DomainModifierStep / 1000f,
                            GameDifficultyConsts.LOG_COLOR_1, GameDifficultyConsts.LOG_COLOR_END);
                    }
                    else
                    {
                        _logger.LogFormat(this, "{1}Level {0} is not editable{2}", levelNumber,
                            GameDifficultyConsts.LOG_COLOR_1, GameDifficultyConsts.LOG_COLOR_END);
                    }
                }
            }
            else
            {
                _logger.LogFormat(this, "{2}Current level {0} != {1}, win chain is not changed{3}", currentLevel,
                    _expectedLevel, GameDifficultyConsts.LOG_COLOR_1, GameDifficultyConsts.LOG_COLOR_END);
            }
        }

        /// <summary>
        /// Returns the next level's new modifier in thousandths after a first-attempt win, bounded
        /// by two floors.
        /// </summary>
        private int CalculateNewDifficulty(int levelNumber)
        {
            // Each win in the chain subtracts 200 from the existing modifier. A chain of 3 on a
            // level at 0 gives -600.
            var domainForChange = _winChainLength * GameDifficultyConsts.SIMPLICITY_DECREASE_STEP +
                                  _levelComplicationDictionary[levelNumber].DomainModifier;
            var domainSize = _settingsController.GetLevelSettings(levelNumber).DomainSize;

            // First floor: the domain may not drop below base divided by the divider. With divider
            // 2 and base 4.0, a change of -2400 would give 1.6, which is below 2, so the change
            // becomes (int)(2 - 4) * 1000 = -2000. The int cast applies to the whole-unit
            // difference before scaling. Divider 1 clamps any negative change to 0. With divider
            // -1 and a positive base, the bound is negative, so the floor of 1 below decides the
            // result.
            if (domainSize + domainForChange / 1000f < domainSize / ABTestController.Parametres.GetMinDifficultyDivider())
            {
                domainForChange = (int)(domainSize / ABTestController.Parametres.GetMinDifficultyDivider() - domainSize) * 1000;
            }

            // Second floor: the domain may not drop below 1.0. A base of 2.0 with a change of
            // -1500 would give 0.5, so the change becomes -1000.
            if (domainSize + domainForChange / 1000f < 1f)
            {
                domainForChange = (int)(1f - domainSize) * 1000;
            }

            return domainForChange;
        }

        /// <summary>
        /// Установить уровню определенное значение сложности
        /// </summary>
        private void SetDifficultyValue(int levelNumber, LevelDifficultyStruct diffValue)
        {
            CheckLevelExistsInDict(levelNumber);

            // Replaces the whole entry, so callers must pass every field they want to keep.
            _levelComplicationDictionary[levelNumber] = diffValue;
            _logger.LogFormat(this, "{3}Set level {0}: domain mod {1}, lose chain {2}{4}", levelNumber,
                diffValue.DomainModifier / 1000f, diffValue.LoseChainLength,
                GameDifficultyConsts.LOG_COLOR_1, GameDifficultyConsts.LOG_COLOR_END);
        }

        /// <summary>
        /// Проверить наличие уровня в хранилище
        /// </summary>
        private void CheckLevelExistsInDict(int levelNumber)
        {
            // Adds a zero entry so the dictionary indexer can be read, since Dictionary throws
            // KeyNotFoundException on a missing key.
            if (!_levelComplicationDictionary.ContainsKey(levelNumber))
            {
                _levelComplicationDictionary.Add(levelNumber, new LevelDifficultyStruct(0, 0, 0));
            }
        }

        /// <summary>
        /// Ajust modifier step.
        /// </summary>
        /// <returns>Difficulty modifier step.</returns>
        /// <param name="initDomainMod">Init domain modifier of level.</param>
        /// <param name="difficulty">Difficulty of level.</param>
        private int AjustModifierStep(int initDomainMod, float difficulty)
        {
            // Spreads the reduction over the level's difficulty. A modifier of -1200 with
            // difficulty 3 gives 400. The integer is divided as a float and the result truncated.
            var diffStep = (int) (-1 * initDomainMod / difficulty);

            // A small, zero or positive result becomes 200, the same minimum that
            // AjustCurrentLevelDifficulty applies to losses.
            if (diffStep < GameDifficultyConsts.SIMPLICITY_INCREASE_STEP_1)
            {
                diffStep = GameDifficultyConsts.SIMPLICITY_INCREASE_STEP_1;
                _logger.LogFormat(this, "{3}Modifier step = {0} / {1} < .2f, set {2}{4}", initDomainMod / 1000f,
                    difficulty, diffStep / 1000f, GameDifficultyConsts.LOG_COLOR_1, GameDifficultyConsts.LOG_COLOR_END);
            }
            else
            {
                _logger.LogFormat(this, "{3}Modifier step = {0} / {1} = {2}{4}", initDomainMod / 1000f, difficulty,
                    diffStep / 1000f, GameDifficultyConsts.LOG_COLOR_1, GameDifficultyConsts.LOG_COLOR_END);
            }

            return diffStep;
        }
    }
}
