/*
 * Turns a share request event into a Facebook link share. A GE_Common.Share event starts a
 * coroutine that waits one frame and then checks the network. If there is no network or no data, a
 * message box appears and the request's callback gets false. A request with a picture URL goes
 * straight to SendMsgToFB. A request with only a picture id first has that id mapped to a storage
 * path by InitImageId and turned into a remote link through the HTTP manager. ClearBundleMaterial
 * and RecoveryBundleMaterial events are reported around these steps, and each step continues only
 * in that event's onComplete, ending in HandleResultLog, which turns the share result into the
 * callback's bool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BubbleBirds5.Challenges.Logic;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using static BubbleBirds5.GlobalEvents.GE_Common;
using BubbleBirds5.Logger;
using BubbleBirds5.Settings;
using static BubbleBirds5.View.Game.ResultView;
using BubbleBirds5.View.Helpers;
using Boomlagoon.JSON;
using Facebook.Unity;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;
using UnityEngine;
using Melteria.Logger.Logic.LogProvider;

namespace BubbleBirds5.Controller.Share
{
    public class ShareController : PermanentSingleton<ShareController>
    {
        private CustomLogProvider _logger;
        static Action<bool, string> ask;
        /// <summary>
        /// Keys are StateWinView names, "love_finish" and challenge icon names. Values are storage
        /// paths, used both as the link request and as the key into the response JSON.
        /// </summary>
        Dictionary<string, string> pathImgShareForState = new Dictionary<string, string>();

        /// <summary>
        /// InitImageId reads challenge icon names from ChallengesController, so that singleton must
        /// be usable when this Init runs.
        /// </summary>
        public override void Init()
        {
            _logger = PermanentSingleton<LoggerController>.Instance.Logger;
            GEvents.AddListener<GE_Common.Share>(OnShare);
            InitImageId();
        }
        public override void Dispose()
        {
            GEvents.RemoveListener<GE_Common.Share>(OnShare);
            base.Dispose();
        }
        
        /// <summary>
        /// An unknown id calls onGetUrl synchronously with an empty URL. A known id sends the path,
        /// the id and the callback in a Hashtable as the request's client object, and
        /// OnGetUrlCatalogForShare reads them back when the response arrives.
        /// </summary>
        public void GetCacheUrl(string idImage, Action<string, string> onGetUrl)
        {
            _logger.LogFormat(this, "GetCachUrl: {0}", idImage);
            if (pathImgShareForState.ContainsKey(idImage))
            {
                Hashtable data = new Hashtable
            {
                {"url", pathImgShareForState[idImage]},
                {"id", idImage},
                {"callback", onGetUrl}
            };
                PermanentSingleton<XSFHttpManager>.Instance.GetRemoteFileLink(pathImgShareForState[idImage],
                    OnGetUrlCatalogForShare, data);
            }
            else
            {
                onGetUrl(idImage,string.Empty);
            }
        }

        /// <summary>
        /// Инитили все картинки для расшаривания
        /// </summary>
        void InitImageId()
        {
            // Clearing first lets InitImageId run again without Add throwing. Dictionary.Add still
            // throws if a challenge icon name repeats a key already added, such as "love_finish".
            pathImgShareForState.Clear();
            string path = string.Empty;
            path = "FBSources/";

            // For example, StateWinView.NewScore maps the key "NewScore" to
            // "FBSources/newScore.png".
            pathImgShareForState.Add(StateWinView.BeatPlayer.ToString(), path + "beatPlayer.png");
            pathImgShareForState.Add(StateWinView.NewScore.ToString(), path + "newScore.png");
            pathImgShareForState.Add(StateWinView.WinAfterLose.ToString(), path + "winAfterLose.png");
            pathImgShareForState.Add(StateWinView.none.ToString(), path + "normalWin.png");
            pathImgShareForState.Add("love_finish", path + "love_finish.png");

            path = "FBSources/Challenges/";
            foreach (var idState in PermanentSingleton<ChallengesController>.Instance.GetNameIconForAllChallenges())
            {
                // An icon name "abc" becomes the path "FBSources/Challenges/abc.png".
                pathImgShareForState.Add(idState, path + idState + ".png");
            }
        }

        private void OnShare(GE_Common.Share data)
        {
             _logger.LogFormat(this, "Start share : {0}", data);
            StartCoroutine(OnShareCoroutine(data));
        }

        IEnumerator OnShareCoroutine(GE_Common.Share data)
        {
            // Defers the network check by one frame after the event is dispatched.
            yield return null;
            PermanentSingleton<XSFNetworkManager>.Instance.CheckNetworkState(OnCheckInternetCompleted,data);
        }
        
        private void OnCheckInternetCompleted(bool isNetworkAwailable, object dataObj)
        {
            _logger.LogFormat(this, "OnCheckInternetCompleted : {0}", isNetworkAwailable);

            GE_Common.Share data = dataObj as GE_Common.Share;

            // A missing Share object and an unavailable network both take the final else branch.
            if (data != null && isNetworkAwailable != false)
            {
                if (string.IsNullOrEmpty(data.UrlPicture))
                {
                    if (!string.IsNullOrEmpty(data.IdPicture))
                    {
                        GetCacheUrl(data.IdPicture,(id,url)=> OnGetUrlImg(data,id,url));
                    }
                    else
                    {
                        _logger.LogFormat(this, "No id picture");
                        // With no URL and no id there is nothing to share. The same no-internet
                        // message box is shown, and the callback gets false.
                        MessageBox.Show(GameplaySettings.Messages.PleaseConnectToInternet, MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error,
                            MessageBox.MessageBoxButtons.Ok,null,null, MessageBox.ErrorPopupType.NoInternet);
                        if (data.onShare != null)
                            data.onShare(false, data.IdShare);
                    }
                }
                else
                {
                    SendMsgToFB(data);
                }
            }
            else
            {
                _logger.LogFormat(this, "No internet or data");
                MessageBox.Show(GameplaySettings.Messages.PleaseConnectToInternet, MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error,
                    MessageBox.MessageBoxButtons.Ok, null, null, MessageBox.ErrorPopupType.NoInternet);
                if (data != null && data.onShare != null)
                    data.onShare(false, data.IdShare);
            }
        }

        /// <summary>
        /// Reports ClearBundleMaterial and waits for its onComplete before storing the URL and
        /// sharing. An empty url from a failed lookup reaches SendMsgToFB and ends in its failure
        /// branch.
        /// </summary>
        private void OnGetUrlImg(GE_Common.Share data, string id, string url)
        {
            var r = new GE_Common.ClearBundleMaterial();
            r.onComplete = delegate
            {
                data.UrlPicture = url;
                SendMsgToFB(data);
            };
            GEvents.Report(r);
        }

        private void SendMsgToFB(GE_Common.Share data)
        {
            _logger.LogFormat(this, "SendMsgToFB");
            if (!string.IsNullOrEmpty(data.UrlPicture))
            {
                var title = data.Title;
                var msg = data.Description;
                var urlGame = GameplaySettings.Share.UrlRedirect;

                // Query strings are cut at the first "?", so "FBSources/newScore.png?x=1" becomes
                // "FBSources/newScore.png". A doubled "FBSources//" is then collapsed to a single
                // slash.
                var urlPicture = data.UrlPicture.Contains("?") ?
                    data.UrlPicture.Substring(0, data.UrlPicture.IndexOf("?", StringComparison.Ordinal)) : data.UrlPicture;
                urlPicture = urlPicture.Replace("FBSources//","FBSources/");

                // The share is issued only after the RecoveryBundleMaterial event completes. If
                // the request has no callback, nothing is shared and an error is logged.
                var r = new GE_Common.RecoveryBundleMaterial();
                r.onComplete = delegate
                {
                    if (data.onShare != null)
                        PermanentSingleton<FBManager>.Instance.ShareLink(urlGame, title, msg, urlPicture, result => HandleResultLog(result,data.IdShare,data.onShare));
                    else
                    {
                        _logger.LogError(this, "Error share: no callback share");
                    }
                };
                GEvents.Report(r);
            }
            else
            {
                // With an empty picture URL the message box shows at once, but the false callback
                // still waits for RecoveryBundleMaterial to complete.
                MessageBox.Show(GameplaySettings.Messages.PleaseConnectToInternet, MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error,
                    MessageBox.MessageBoxButtons.Ok,null,null, MessageBox.ErrorPopupType.NoInternet);
                var r = new GE_Common.RecoveryBundleMaterial();
                r.onComplete = delegate
                {
                    if (data.onShare != null)
                        data.onShare(false, data.IdShare);
                };
                GEvents.Report(r);
            }
        }

        /// <summary>
        /// Checks run in order. A missing callback only logs. A null result, an error text or a
        /// cancel each report false. A non-empty RawResult reports true, and an otherwise empty
        /// result reports false, so a result carrying both an error and a RawResult counts as
        /// failed.
        /// </summary>
        private void HandleResultLog(IShareResult result,string id, Action<bool, string> callback)
        {
            if (callback == null)
            {
                _logger.LogErrorFormat(this, "Error share {0}: no callback share", id);
                return;
            }
            if (result == null)
            {
                _logger.LogFormat(this, "Share {0} Null Response", id);
                callback(false, id);
                return;
            }
            if (!string.IsNullOrEmpty(result.Error))
            {
                _logger.LogFormat(this, "Error Response {0}: {1}", id, result.Error);
                callback(false, id);
            }
            else if (result.Cancelled)
            {
                _logger.LogFormat(this, "Cancelled Response {0}: {1}", id, result.RawResult);
                callback(false, id);
            }
            else if (!string.IsNullOrEmpty(result.RawResult))
            {
                _logger.LogFormat(this, "Success Response {0}: {1}", id, result.RawResult);
                callback(true, id);
            }
            else
            {
                _logger.LogFormat(this, "Empty Response {0}", id);
                callback(false, id);
            }
        }

        /// <summary>
        /// Runs from the component's context menu in the Unity editor. It sends a sample share for
        /// the WinAfterLose picture, with an empty callback, through the normal event path.
        /// </summary>
        [ContextMenu("TestShare")]
        void TestShare()
        {
            var d = new GE_Common.Share();
            d.IdPicture = StateWinView.WinAfterLose.ToString();
            d.Title = GameplaySettings.Share.ChallengesShortFb;
            d.Description = GameplaySettings.Share.ChallengesFullFb;
            d.onShare = (bool val, string key) =>
            {
            };
            GEvents.Report(d);
        }


        /// <summary>
        /// Requests links for every mapped image and sends each to TestOnGetUrl, which logs the URL
        /// at error level.
        /// </summary>
        void CachAllImgForShare()
        {
            foreach (var id in pathImgShareForState)
            {
                Hashtable data = new Hashtable
            {
                {"url", id.Value},
                {"id", id.Key},
                {"callback", new Action<string, string>(TestOnGetUrl)}
            };
                PermanentSingleton<XSFHttpManager>.Instance.GetRemoteFileLink(id.Value,
                    OnGetUrlCatalogForShare, data);
            }
        }

        void TestOnGetUrl(string idImage, string url)
        {
            _logger.LogErrorFormat(this, "Cach url :" + url);
        }
        
        private void OnGetUrlCatalogForShare(HttpResult result)
        {
            Hashtable data = result.ClientRequestObject as Hashtable;
            Action<string, string> action = null;
            string id = null;
            // resultUrl starts as a fixed fallback image link. The response should hold an object
            // keyed by the requested path, for example "FBSources/newScore.png", whose "link"
            // string replaces the fallback. Any parse or lookup failure is swallowed and leaves
            // the fallback in place.
            string resultUrl = "https://static.example/uploads/bbirdsv/FBSources/newScore.png";
            if (data != null)
            {
                id = data["id"].ToString();
                action = data["callback"] as Action<string, string>;
                try
                {
                    var json = JSONObject.Parse(result.ResponseString);
                    resultUrl = json.GetObject(data["url"].ToString()).GetString("link");
                }
                catch
                {

                }
            }
            // On an OK state the callback gets the parsed or fallback link. Any other state logs
            // the exception message and passes an empty string, which SendMsgToFB then treats as
            // failure.
            if (result.ResponseState == HttpResult.ResponseStatesEnum.OK)
            {
                // Without the Hashtable there is no id or callback either, so nothing is invoked.
                string link = (data == null) ? null : resultUrl;
                if (action != null)
                {
                    action(id, link);
                }
            }
            else
            {
                _logger.LogFormat(this, "Get url image {0} error: {1}", id, result.ResponseException.Message);
                if (action != null)
                {
                    action(id, string.Empty);
                }
            }
        }
    }
}
