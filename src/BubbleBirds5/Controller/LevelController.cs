/*
 * Loads level definitions on demand. The level list comes from one JSON file and is kept in one of
 * two containers, base or meta, merged over LevelsContainer.Default. A single level is fetched as
 * JSON once its content pack is present, and LoadLevel is re-entered from each asynchronous step:
 * after the list arrives, after a pack download, and after an error dialog. Requests that have to
 * wait for a pack or a dialog keep their arguments in the _stored fields, so only the latest such
 * request is resumed. Init must run first, because every load path logs through _logger.
 */
using Assets.Scripts.CalveVel.Download;
using BubbleBirds5.Logger;
using BubbleBirds5.MetaGame.Controller;
using BubbleBirds5.Model.Level;
using BubbleBirds5.View.Helpers;
using Fabric.Crashlytics;
using System;
using System.Collections;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Download;
using CalveVel.Download.Model;
using CalveVel.Helpers.FileSystem;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.Controller
{
    public class LevelController : PermanentSingleton<LevelController>
    {
        /// <summary>
        /// Raised by the CurrentLevel setter on every assignment, including null or the same level
        /// again.
        /// </summary>
        public event Action<Level> CurrentLevelChanged;

        public LevelsContainer Container
        {
            // Reads IsMetaGameActive on every access, so the same caller can get a different
            // container once the mode flips, and null if that mode's list has not been loaded.
            get { return GetContainer(PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive); }
        }

        public Level CurrentLevel
        {
            get { return _currentLevel; }
            set
            {
                // The field is written before the event is raised, so handlers that read
                // CurrentLevel see the new value.
                _currentLevel = value;

                if (CurrentLevelChanged != null)
                    CurrentLevelChanged(_currentLevel);
            }
        }

        /// <summary>
        /// Is -1 from Init until SetCurrentLocationID is called.
        /// </summary>
        public int CurrentLocationID { get; private set; }

        /// <summary>
        /// The two lists are filled separately by GetBaseLevelsResponseCallback.
        /// GetGameElementCount reads only _baseContainer, whatever the current mode is.
        /// </summary>
        private LevelsContainer _baseContainer;
        private LevelsContainer _metaContainer;
        private Level _currentLevel;

        private string _reasonOfLevelLoading;

        private CustomLogProvider _logger;

        /// <summary>
        /// The arguments of a LoadLevel call that is waiting for a pack download or a retry dialog.
        /// A later waiting call overwrites them.
        /// </summary>
        private string _storedLevelName;
        private int _storedLevelId;
        private Action<Level> _storedCallback;
        private string _storedServer;
        private string _storedCause;

        public string ReasongOfLevelLoading { get { return _reasonOfLevelLoading; } }

        public void SetCurrentLocationID(int locationID)
        {
            CurrentLocationID = locationID;
        }

        #region private members

        public override void Init()
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;

            // -1 means no location has been set yet.
            CurrentLocationID = -1;
        }

        private LevelsContainer GetContainer(bool isMeta)
        {
            return isMeta ? _metaContainer : _baseContainer;
        }

        /// <summary>
        /// Requests the list of the mode active now ("meta" follows IsMetaGameActive), so the list
        /// Container returns is the one filled; server is not used.
        /// </summary>
        public void LoadLevels(Action<LevelsContainer, object> callback, object tagObj = null, string server = "")
        {
            // The meta flag is taken now and carried with the request, so the response fills the
            // container of the mode that was active when the request was made.
            var hashtable = new Hashtable
            {
                {"callback", callback},
                {"object", tagObj},
                {"meta", PermanentSingleton<MetaGameController>.Instance.IsMetaGameActive},
            };

            PermanentSingleton<XSFHttpManager>.Instance.GetFileAsString("Levels.json", GetBaseLevelsResponseCallback, hashtable, FileRequestMode.Normal);
        }

        public int GetGameElementCount(string levelId, BubbleBirds5.Game.ElementType elementType, Model.Game.Birds.Color elementColor = Model.Game.Birds.Color.Undefined)
        {
            // Example: BirdSimple with Color.Green maps to 3, and the count is the scheme's value
            // at key 3. Any pair with no mapping gives -1 and returns 0.
            var typeForResult = GetEditorType(elementType, elementColor);

            if (typeForResult != -1)
            {
                // Returns 0 when the base list has not been loaded, when the level has no scheme,
                // or when the scheme has no entry for this type.
                var schemeDict = _baseContainer == null ? null : _baseContainer.GetLevel(levelId).Value.LevelScheme;

                if (schemeDict != null && schemeDict.ContainsKey(typeForResult))
                    return schemeDict[typeForResult];
            }

            return 0;
        }

        private void GetBaseLevelsResponseCallback(HttpResult httpResult)
        {
            Hashtable hashtable = httpResult.ClientRequestObject as Hashtable;
            // With no hashtable, meta is false and the base container is the one filled.
            var meta = hashtable != null && (bool)hashtable["meta"];

            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                try
                {
                    _logger.LogFormat(this, "GetLevelsResponseCallback ({0})", httpResult.ResponseString);

                    if (meta)
                    {
                        _metaContainer = LevelsContainer.Parse(httpResult.ResponseString);
                        // If Parse throws, the container keeps its previous value, possibly null.
                        // If Merge throws, the container keeps the parsed list without the
                        // defaults.
                        _metaContainer = LevelsContainer.Merge(LevelsContainer.Default, _metaContainer);
                    }
                    else
                    {
                        _baseContainer = LevelsContainer.Parse(httpResult.ResponseString);
                        _baseContainer = LevelsContainer.Merge(LevelsContainer.Default, _baseContainer);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
            else
            {
                Debug.LogWarning("isMeta file: " + meta + " error: " + httpResult.ResponseException);

                // On a failed request, the mode still gets a usable list made only of the
                // defaults.
                if (meta)
                    _metaContainer = LevelsContainer.Default;
                else
                    _baseContainer = LevelsContainer.Default;
            }

            if (hashtable != null)
            {
                // The callback runs whether the load succeeded, fell back to defaults or threw
                // while parsing. It receives Container, which follows the current mode rather than
                // the flag stored in the request.
                var callback = hashtable["callback"] as Action<LevelsContainer, object>;

                if (callback != null)
                    callback(Container, hashtable["object"]);
            }
        }

        /// <summary>
        /// Reports the parsed Level through callback, or null when levelName is not in the list. It
        /// may first load the list or download the level's content pack, and then calls itself
        /// again.
        /// </summary>
        public void LoadLevel(string levelName, int levelId, Action<Level> callback, string server = "", string cause = "")
        {
            _logger.LogFormat(this, "LoadLevel server: {0}", server);

            var staticData = Assets.Scripts.CardsScreen.DataBase.LocationDataBase.Instance.GetLocationStaticDataByLevel(levelId);
            // Content indexes are one lower than location IDs. Example: LocationID 3 is checked
            // and downloaded as content 2.
            int packNumber = staticData.LocationID;
            Crashlytics.SetKeyValue("GameLevel", levelName);

            if (PermanentSingleton<ContentController>.Instance.CheckContent(packNumber - 1))
            {
                // Set only when the pack is already present. A call that waits for a download sets
                // it when it is resumed.
                _reasonOfLevelLoading = cause;

                var hashtable = new Hashtable
                {
                    {"callback", callback},
                    {"levelName", levelName},
                    {"levelId", levelId},
                    {"server", server},
                    {"cause", cause},
                };

                // With no list for the current mode, the whole request rides in the tag and
                // LoadLevelsCallback replays it once the list has arrived.
                if (Container == null)
                    LoadLevels(LoadLevelsCallback, hashtable, server);
                else
                {
                    _logger.LogFormat(this, "Loadlevel levelName {0}", levelName);

                    if (Container.Items[levelName] != null)
                    {
                        // The same hashtable travels with the request, so
                        // LoadLevelResponseCallback can recover the callback, name and id.
                        PermanentSingleton<XSFHttpManager>.Instance.GetFileAsJson(Container.Items[levelName].FileName, LoadLevelResponseCallback, hashtable, FileRequestMode.Normal);
                    }
                    else
                    {
                        // An unknown level name is reported as a null Level and nothing is
                        // downloaded.
                        if (callback != null)
                            callback(null);
                    }
                }
            }
            else
            {
                // The arguments are parked because the download callback receives only its result.
                // PackLoadCallback and RetryLoad resume from these fields.
                _storedLevelName = levelName;
                _storedLevelId = levelId;
                _storedCallback = callback;
                _storedServer = server;
                _storedCause = cause;

                PermanentSingleton<ContentController>.Instance.ForseGetContent(packNumber - 1, PackLoadCallback, null);
            }
        }

        private void PackLoadCallback(IContentProcessResult result, object arg)
        {
            // On success LoadLevel is called again, so the content check runs again and now takes
            // the loaded branch.
            if (result.State == ProcessResultState.Ok)
                LoadLevel(_storedLevelName, _storedLevelId, _storedCallback, _storedServer, _storedCause);
            else
            {
                // The loading indicator is hidden before any of the error dialogs is shown.
                PermanentSingleton<LoadingController>.Instance.Hide("LevelController", "PackLoadCallback");

                if (result.State == ProcessResultState.NoSpace)
                {
                    MessageBox.Show(string.Format(string.Format(BubbleBirds5.Settings.GameplaySettings.Messages.MsgUnableUnpackContent, result.Description), result.Description), MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error, MessageBox.MessageBoxButtons.OkCancel, RetryLoad, arg, MessageBox.ErrorPopupType.UnpackError);
                }
                else if (result.State == ProcessResultState.SaveError)
                {
                    MessageBox.Show(string.Format(BubbleBirds5.Settings.GameplaySettings.Messages.MsgUnableSaveFile, result.Description), MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error, MessageBox.MessageBoxButtons.OkCancel, RetryLoad, arg, MessageBox.ErrorPopupType.FileSaveError);
                }
                else
                {
                    MessageBox.Show(I2.Loc.ScriptLocalization.Get(BubbleBirds5.Settings.GameplaySettings.Messages.MsgUnableDownloadContent), MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error, MessageBox.MessageBoxButtons.OkCancel, RetryLoad, arg, MessageBox.ErrorPopupType.ContentDownloadError);
                }
            }
        }

        /// <summary>
        /// Only Ok retries, with the stored arguments. Any other button leaves the request
        /// unfinished and its callback is not called.
        /// </summary>
        private void RetryLoad(MessageBox.DialogResult arg1, object arg2)
        {
            if (arg1 == MessageBox.DialogResult.Ok)
                LoadLevel(_storedLevelName, _storedLevelId, _storedCallback, _storedServer, _storedCause);
        }

        private void LoadLevelResponseCallback(HttpResult httpResult)
        {
            Hashtable data = httpResult.ClientRequestObject as Hashtable;

            var callback = data["callback"] as Action<Level>;
            // These casts need the hashtable built by LoadLevel. Any other client object fails
            // here.
            var levelId = (int)data["levelId"];
            var levelName = (string)data["levelName"];

            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK && !String.IsNullOrEmpty(httpResult.ResponseString))
            {
                var level = Level.Parse(httpResult.ResponseString);

                if (callback != null)
                {
                    callback(level);
                    // Runs right after the callback and reads CurrentLevel, so the level number
                    // sent is whatever the callback assigned. Nothing is sent when the callback is
                    // null.
                    PermanentSingleton<UCPManager>.Instance.SendLevelStarted(0, PermanentSingleton<LevelController>.Instance.CurrentLevel.LevelNumber, 0);
                }
            }
            else
            {
                if (httpResult.ResponseException != null)
                    Debug.LogError(httpResult.ResponseException.Message);
                else
                    Debug.LogError(httpResult.ResponseString);

                // Server and cause are not stored on this path, so a later MsgOkPressed reuses
                // whatever an earlier waiting call left in _storedServer and _storedCause.
                _storedLevelName = levelName;
                _storedLevelId = levelId;
                _storedCallback = callback;
                // A failed fetch is retried once automatically, with the same request data,
                // through ReoadLevelResponseCallback.
                PermanentSingleton<XSFHttpManager>.Instance.GetFileAsJson(Container.Items[levelName].FileName, ReoadLevelResponseCallback, data, FileRequestMode.Normal);
            }
        }

        private void ReoadLevelResponseCallback(HttpResult httpResult)
        {
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK && !String.IsNullOrEmpty(httpResult.ResponseString))
            {
                // A successful retry goes through the normal path, so the level is parsed and
                // reported exactly as on a first-try success.
                LoadLevelResponseCallback(httpResult);
            }
            else
            {
                // A second failure ends the automatic retries. Further attempts start only from
                // the dialog's Ok button.
                MessageBox.Show(BubbleBirds5.Settings.GameplaySettings.Messages.ServerNotAvailable,
                                        MessageBox.ShowType.onTop,
                                        MessageBox.MessageBoxIcon.Error,
                                        MessageBox.MessageBoxButtons.Ok,
                                        MsgOkPressed,
                                        null,
                                        MessageBox.ErrorPopupType.XsfConnectError);
            }
        }

        private void MsgOkPressed(MessageBox.DialogResult arg1, object arg2)
        {
            // Starts over from the content check, with an empty server and an empty cause, so
            // ReasongOfLevelLoading becomes empty on this retry.
            LoadLevel(_storedLevelName, _storedLevelId, _storedCallback, string.Empty);
        }

        private void LoadLevelsCallback(LevelsContainer levelsContainer, object tagObj)
        {
            // If the list for the current mode is still null, for example because parsing threw or
            // the mode changed, the parked level request is dropped and its callback is not
            // called.
            if (Container != null)
            {
                Hashtable hashtable = tagObj as Hashtable;

                if (hashtable != null)
                {
                    string levelName = hashtable["levelName"] as string;
                    // A missing or non-int id becomes 0, and a missing cause becomes an empty
                    // string, before LoadLevel is called again.
                    int levelId = hashtable["levelId"] is int ? (int)hashtable["levelId"] : 0;
                    string server = hashtable["server"] as string;
                    var callback = hashtable["callback"] as Action<Level>;

                    LoadLevel(levelName, levelId, callback, server, hashtable["cause"] as string ?? "");
                }
            }
        }
        #endregion

        /// <summary>
        /// Maps a game element to its key in a level's LevelScheme, or -1 when it has none. The
        /// keys do not follow the order of the cases.
        /// </summary>
        private int GetEditorType(BubbleBirds5.Game.ElementType elementType, Model.Game.Birds.Color elementColor)
        {
            switch (elementType)
            {
                case BubbleBirds5.Game.ElementType.BirdSimple:
                    switch (elementColor)
                    {
                        case Model.Game.Birds.Color.Red:
                            return 0;
                        case Model.Game.Birds.Color.Orange:
                            return 1;
                        case Model.Game.Birds.Color.Yellow:
                            return 2;
                        case Model.Game.Birds.Color.Green:
                            return 3;
                        case Model.Game.Birds.Color.Blue:
                            return 4;
                        case Model.Game.Birds.Color.Pink:
                            return 5;
                        default:
                            return -1;
                    }
                case BubbleBirds5.Game.ElementType.BirdLightning:
                    return 6;
                case BubbleBirds5.Game.ElementType.BirdMedic:
                    return 7;
                case BubbleBirds5.Game.ElementType.BirdZombie:
                    return 8;
                case BubbleBirds5.Game.ElementType.BirdMetal:
                    return 9;
                case BubbleBirds5.Game.ElementType.BirdIce:
                    // Ice maps to 11 and Spike to 10. The keys for the special birds are not in
                    // case order.
                    return 11;
                case BubbleBirds5.Game.ElementType.BirdSpike:
                    return 10;
                case BubbleBirds5.Game.ElementType.BirdNest:
                    return 14;
                case BubbleBirds5.Game.ElementType.BirdTornado:
                    return 12;
                case BubbleBirds5.Game.ElementType.BirdCaged:
                    return 13;
                case BubbleBirds5.Game.ElementType.BossX7:
                    return 15;
                case BubbleBirds5.Game.ElementType.AnimalX1:
                case BubbleBirds5.Game.ElementType.AnimalX3:
                case BubbleBirds5.Game.ElementType.AnimalX7:
                    // All three animal types share key 16, so their counts are not told apart.
                    return 16;
                default:
                    return -1;
            }
        }
    }
}
