/*
 * Loads tunable game parameters in two stages and then hands them to the registered A/B tests.
 * Initialize fetches a default parameter file and parses it into the shared Parametres. It then
 * asks the config service which A/B config URL applies and downloads that file, or falls back to
 * the last copy cached in ObscuredPrefs. The JSON nested in that file's value field is parsed over
 * the same Parametres. Each HTTP step carries its continuation in the request's
 * ClientRequestObject, so control passes from handler to handler until InitAbTest calls OnInit on
 * each registered test and then the caller's callback.
 */
using System;
using System.Collections.Generic;
using BubbleBirds5.Logger;
using BubbleBirds5.RewardAds.Controller;
using BubbleBirds5.RewardAds.Model;
using BubbleBirds5.TimerItems.Logic;
using Boomlagoon.JSON;
using Controller;
using UnityEngine;
using UnityEngine.Networking;
using CalveVel.Analitycs;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.ABTest
{
    public class ABTestController : PermanentSingleton<ABTestController>
    {
        /// <summary>
        /// File name requested from the HTTP manager for the default parameters; its values are
        /// applied first, so the A/B config can override them.
        /// </summary>
        private const string NameFileDefaultParams = "ab_test_paramtres.json";
        /// <summary>
        /// ObscuredPrefs key under which the last received A/B config body is kept, read back when
        /// a later download fails.
        /// </summary>
        private const string KeySaveLastAbConfig = "last_ab_test_config";

        /// <summary>
        /// Config name sent to AskConfig; it also forms the answer key that AskAndCompareComplete
        /// looks up.
        /// </summary>
        private const string DefaultConfigName = "config_0";

        /// <summary>
        /// Set from config_version of the parsed A/B config and sent as test_name in the start
        /// event; Initialize resets it to empty.
        /// </summary>
        private string TestId { get; set; }

        public string GroupFromConfig
        {
            get { return _groupFromConfig; }
        }

        private static ABTestParametres _parametres;

        /// <summary>
        /// Created lazily as an ABTestParser, so Parse calls read fields instead of reaching the
        /// empty base Parse; being static, it holds the values that both load stages write into.
        /// </summary>
        public static ABTestParametres Parametres
        {
            get { return _parametres ?? (_parametres = new ABTestParser()); }
        }

        private CustomLogProvider _logger;

        /// <summary>
        /// Tests keyed by their concrete type through AddAbTest; Dictionary.Add throws on a second
        /// test of the same type, and GetABTest looks tests up by the same key.
        /// </summary>
        private Dictionary<Type, IABTest> _currentABTests = new Dictionary<Type, IABTest>();

        /// <summary>
        /// Value of the group field from the A/B config; stays empty until a config parses.
        /// </summary>
        private string _groupFromConfig = string.Empty;

        private string AnalyticsPlatform
        {
            get { return "googleplay"; }
        }

        /// <summary>
        /// Persists the last A/B config body; the getter returns an empty string when nothing has
        /// been stored.
        /// </summary>
        private string CacheABTestConfig
        {
            get { return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString(KeySaveLastAbConfig, string.Empty); }
            set { CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(KeySaveLastAbConfig, value); }
        }
        
        private void CreateABTests()
        {
        }

        /// <summary>
        /// _logger is set here, and the callbacks of the load chain log through it, so Initialize
        /// needs Init to have run first.
        /// </summary>
        public override void Init()
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            CreateABTests();
                    
            base.Init();
        }

        /// <summary>
        /// initCallback runs after both parameter stages, whether or not either download succeeded;
        /// only a null HttpResult in a handler stops the chain before it.
        /// </summary>
        public void Initialize(Action initCallback)
        {
            TestId = string.Empty;
            //Load parametres file
            InitParams(() => { InitAbTest(initCallback); });
        }

        /// <summary>
        /// Returns the test registered under typeof(TTest); when none is found it logs an error and
        /// returns null cast to TTest, so callers have to handle that result.
        /// </summary>
        public TTest GetABTest<TTest>() where TTest : IABTest
        {
            Type tType = typeof(TTest);

            IABTest iABTest = null;
            
            if (_currentABTests.ContainsKey(tType))
            {
                if (_currentABTests.TryGetValue(tType, out iABTest))
                    return (TTest) iABTest;
            }
            
            _logger.LogErrorFormat(this,"Do not find AB test type: {0}", tType.ToString());
            return (TTest)iABTest;
        }

        private void InitParams(Action callBack)
        {
            // The callback goes to the HTTP manager and is recovered in OnRecievedFile, which
            // passes the parsed JSON and a success flag on to OnDownloadDefaultParams.
            DownloadAndCacheFile(NameFileDefaultParams,(obj,isSuccess)=>
                OnDownloadDefaultParams(obj,isSuccess,callBack));
        }
        
        /// <summary>
        /// Runs only after Parametres holds both the defaults and any A/B overrides, so each test's
        /// OnInit sees the final values.
        /// </summary>
        private void InitAbTest(Action callBack)
        {
            foreach (var ab in _currentABTests)
            {
                //Init with current file parametres
                ab.Value.OnInit(Parametres);
            }

            if (callBack != null) callBack();
        }

        private void AddAbTest<T>(T curTest) where T : IABTest
        {
            _currentABTests.Add(typeof(T),curTest);
        }

        private void DownloadAndCacheFile(string name ,Action<JSONObject,bool> callBack)
        {
            PermanentSingleton<XSFHttpManager>.Instance
                .GetFileAsJson(name, OnRecievedFile, callBack);
        }

        /// <summary>
        /// Recovers the Action&lt;JSONObject,bool&gt; from ClientRequestObject and calls it with
        /// the parsed body and true, or with null and false when the request failed or the body is
        /// empty. A null result returns without any callback, so the chain waiting on it goes no
        /// further.
        /// </summary>
        private void OnRecievedFile(HttpResult result)
        {
            if (result == null)
            {
                _logger.LogErrorFormat(this,"Error Recieve file!!!");
                return;
            }

            var callBack = result.ClientRequestObject as Action<JSONObject, bool>;
            
            var receivedConfig = string.Empty;
            if (result.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                receivedConfig = result.ResponseString;
            }
            else
            {
                _logger.LogErrorFormat(this, "Error get file from server: {0}", result.ResponseException);
            }

            if (!string.IsNullOrEmpty(receivedConfig))
            {
                var jParams = JSONObject.Parse(receivedConfig);
                if (callBack != null) callBack(jParams,true);
            }
            else
            {
                if (callBack != null) callBack(null,false);
            }
        }
        
        private void OnDownloadDefaultParams(JSONObject jsonFile, bool isSuccess, Action onComplete)
        {
            // A failed default download is not fatal: Parametres keeps its built-in values and the
            // A/B config request still runs.
            if (isSuccess)
            {
                Parametres.Parse(jsonFile);
            }

            GetAbTestConfig((configFile, isSuccessConfig) => OnCompleteDownloadConfigFile(configFile, isSuccessConfig, onComplete));
        }
        
        /// <summary>
        /// Asks the config service for the DefaultConfigName entry for this platform, cross-promo
        /// ID and bundle version; the answer goes to AskAndCompareComplete, with callBack carried
        /// along as the request object.
        /// </summary>
        private void GetAbTestConfig(Action<JSONObject, bool> callBack)
        {
            var platform = "googleplay";
            var packageName = UIDUtility.GetCrossPromoID();

            PermanentSingleton<XSFHttpManager>.Instance.AskConfig(DefaultConfigName, platform, packageName,
                BuildDataSettings.Get.bundleVersion,
                AskAndCompareComplete, callBack);
        }

        private void AskAndCompareComplete(HttpResult httpResult)
        {
            if (httpResult == null)
            {
                _logger.LogError(this, "Error AskAndCompare!!!");
                return;
            }

            _logger.LogFormat(this,"AskAndCompareComplete: {0}  err: {1}", httpResult.ResponseString,
                httpResult.ResponseException);

            // Three outcomes: a non-empty URL under the answer key starts the download coroutine;
            // a parsed answer without a usable URL is passed on as OK with an empty body; a failed
            // request, empty body or unparsable JSON is passed on as an error, which makes
            // AbTestConfigReceived fall back to the cached config.
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK
                && !string.IsNullOrEmpty(httpResult.ResponseString))
            {
                JSONObject answerObj = null; 
                
                try
                {
                    answerObj = JSONObject.Parse(httpResult.ResponseString); 
                }
                catch (Exception e)
                {
                    Debug.LogException(new Exception(string.Format("ABTestController parse error, unable to parse {0}, exception {1}", httpResult.ResponseString, e)));
                }
                
                if (answerObj != null)
                {
                    var keyAnswer = string.Format("{0}_{1}", AnalyticsPlatform, DefaultConfigName); //data is stored with defined key(googleplay_config_0)
                    
                    // A missing key (no A/B test runs for this config) or an empty URL is passed on
                    // as OK with an empty body. That clears the cached config and is then reported as
                    // failure, so the defaults stay.
                    if (answerObj.ContainsKey(keyAnswer))
                    {
                        var configUrl = answerObj.GetString(keyAnswer);
                        if (!string.IsNullOrEmpty(configUrl))
                        {
                            // The original callback is handed to the coroutine so it reaches
                            // AbTestConfigReceived the same way as the direct calls below.
                            StartCoroutine(GetFileAsJson(configUrl,AbTestConfigReceived, httpResult.ClientRequestObject));
                            return;
                        }
                    }
                    
                    AbTestConfigReceived(new HttpResult
                    (HttpResult.ResponseStatesEnum.OK,string.Empty,null, httpResult.ClientRequestObject));
                    return;
                }
                else
                {
                    Debug.LogException(new Exception(string.Format("ABTestController parse error, unable to get -answer- key from {0}", httpResult.ResponseString)));
                }
            }
            
            AbTestConfigReceived(new HttpResult
            (HttpResult.ResponseStatesEnum.Error,string.Empty, new Exception(string.Format("Error get ABTest config: {0}",httpResult.ResponseString))
                , httpResult.ClientRequestObject));
        }

        /// <summary>
        /// Downloads the config with a 10-second request timeout and also gives up once the
        /// received byte count has not grown for more than five seconds, checked once per frame.
        /// </summary>
        private System.Collections.IEnumerator GetFileAsJson(string configUrl, Action<HttpResult> abTestConfigReceived, object httpResultClientRequestObject)
        {
            
            var uwr = UnityWebRequest.Get(configUrl);
            uwr.timeout = 10;
            uwr.SendWebRequest();

            bool requestExpired = false;
            
            // Time is compared in whole seconds: if downloadedBytes stays at 2048 from second 100,
            // the check at second 106 gives 6 > 5 and ends the loop as expired.
            var bytesUpdateTime = TotalSeconds(DateTime.Now);
            ulong bytesReceived = 0L;
            while(!uwr.isDone && requestExpired == false)
            {
                if (bytesReceived == uwr.downloadedBytes)
                {
                    requestExpired = (TotalSeconds(DateTime.Now) - bytesUpdateTime > 5);
                }
                else
                {
                    bytesReceived = uwr.downloadedBytes;
                    bytesUpdateTime = TotalSeconds(DateTime.Now);
                }
                
                yield return null;
            }

            // Branch order matters: a stall counts as a timeout even when uwr.error is also set,
            // and only that case aborts the request; any other error is passed on as an HTTP
            // exception.
            if (string.IsNullOrEmpty(uwr.error) && !requestExpired)
            {
                abTestConfigReceived(new HttpResult(HttpResult.ResponseStatesEnum.OK, uwr.downloadHandler.text,
                    null, httpResultClientRequestObject));
            }
            else if (requestExpired)
            {
                abTestConfigReceived(new HttpResult(HttpResult.ResponseStatesEnum.Error, null,
                    new XSFHttpResultException
                        (XSFHttpResultException.XSFHttpResultExceptionType.TimeoutException, "timeout error"),
                    httpResultClientRequestObject));

                uwr.Abort();
            }
            else
            {
                abTestConfigReceived(new HttpResult(HttpResult.ResponseStatesEnum.Error, null,
                    new XSFHttpResultException
                        (XSFHttpResultException.XSFHttpResultExceptionType.HttpException, uwr.error),
                    httpResultClientRequestObject));
            }
        }

        private long TotalSeconds(DateTime dateTime)
        {
            return (long) ((dateTime - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
        }
        
        /// <summary>
        /// On OK the body replaces the cached config; on error the cached body is used instead, so
        /// once a config has been stored it keeps being applied when later downloads fail.
        /// </summary>
        private void AbTestConfigReceived(HttpResult httpResult)
        {
            if (httpResult == null)
            {
                _logger.LogError(this, "Error Recieved ABTest Config!!!");
                return;
            }

            var callBack = httpResult.ClientRequestObject as Action<JSONObject, bool>;
            var strAnswer = CacheABTestConfig;
            
            if (httpResult.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                _logger.LogFormat(this, "ABTest Recieved New ABTestConfig");
                CacheABTestConfig = httpResult.ResponseString;
                strAnswer = httpResult.ResponseString;
            }
            else
            {
                _logger.LogFormat(this, "ABTest Get From Cache");
            }

            if (!string.IsNullOrEmpty(strAnswer))
            {
                var jsonAnswer = JSONObject.Parse(strAnswer);
                if (callBack != null) callBack.Invoke(jsonAnswer,true);
            }
            else
            {
                _logger.LogWarningFormat(this, "ABTestController LoadConfigCallback response error: {0}", httpResult.ResponseException);
                
                if (callBack != null) callBack.Invoke(null,false);
            }
        }

        /// <summary>
        /// ParseAbTestConfig calls back synchronously, so the A/B values are written into
        /// Parametres before onComplete starts InitAbTest; onComplete runs even when nothing was
        /// parsed.
        /// </summary>
        private void OnCompleteDownloadConfigFile(JSONObject jsonFile, bool isSuccess, Action onComplete)
        {
            if (isSuccess)
            {
                ParseAbTestConfig(jsonFile,(jsonParam,isSuccessParse)=>
                {
                    if (isSuccessParse)
                    {
                        Parametres.Parse(jsonParam);
                    }
                });
            }

            if (onComplete != null) onComplete();
        }

        /// <summary>
        /// Expects config_version, mask and value keys, with value holding JSON as a string.
        /// Success sets TestId and the group, logs an ab_test_start analytics event with both, and
        /// passes the inner JSON on. A null config calls nothing back.
        /// </summary>
        private void ParseAbTestConfig(JSONObject config, Action<JSONObject, bool> onCompleteParse)
        {
            if (config != null)
            {
                JSONObject jsonParam = null;

                try
                {
                    if (config.ContainsKey("config_version") && config.ContainsKey("mask") &&
                        config.ContainsKey("value"))
                    {
                        //AB TEST Variables
                        TestId = config.GetString("config_version");
                        var value = config.GetString("value");
                        // Escaped quotes are unwrapped before parsing: a value stored as
                        // {\"group\":\"b\"} becomes {"group":"b"}.
                        value = value.Replace("\\", string.Empty);

                      
                        jsonParam = JSONObject.Parse(value);
                        if (jsonParam != null)
                        {
                            _groupFromConfig = jsonParam.GetString("group");
                        }

                        _logger.LogFormat(this, "Group: {0}", _groupFromConfig);
                      
                        if (jsonParam != null)
                        {
                            //AB TEST EVENT WATHING
                            _logger.LogFormat(this, "ABTest load {0} - {1}", TestId, _groupFromConfig);

                            PermanentSingleton<global::Controller.AnalyticsController>.Instance.LogEvent
                                ("ab_test_start",
                                    new Dictionary<string, object>
                                {
                                    { "test_name", TestId },
                                    { "group", _groupFromConfig }
                                }, AnalyticsType.Infinario);

                            if (onCompleteParse != null) onCompleteParse(jsonParam, true);
                            return;
                        }
                    }
                    else
                    {
                        _logger.LogErrorFormat(this, "ABTest scheme parsing error: {0}",
                            "No must have parametres to config");
                    }

                    if (onCompleteParse != null) onCompleteParse(null, false);
                }
                catch (Exception e)
                {
                    // Any exception while reading keys, parsing or logging is passed on as a
                    // failed parse, leaving Parametres as the defaults stage set it.
                    _logger.LogErrorFormat(this,"ABTest scheme parsing error: {0}",e);
                    if (onCompleteParse != null) onCompleteParse(null, false);
                }
            }
        }
    }
}
