/*
 * Signs in with the device ID, posts the returned token and the platform to fetch campaigns, then
 * downloads each banner in turn before moving on. Only campaigns whose banner was saved reach the
 * banner manager. InitRoutine runs to its end even when a request fails, and only then sets the
 * button state, marks init done and raises OnInitComplited. Level calls are dropped until then.
 * Banner-manager changes and the button state both reach observers through NotifyObservers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Assets.Melteria.CrossPromo.Infrastructure.UI;
using Assets.Scripts.UCP.Interfaces;
using Assets.UnityCrossPromoPELVINO.Engine.DebugTools;
using Assets.UnityCrossPromoPELVINO.Infrastructure.UI;
using Assets.UnityCrossPromoPELVINO.Infrastructure.WebContent.EntityAdCampaigns;
using Assets.UnityCrossPromoPELVINO.Interfaces;
using Assets.UnityCrossPromoPELVINO.Shared.Common;
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;
using Boomlagoon.JSON;
using CalveVel.Helpers.Singleton;
using CalveVel.Helpers.XSF;

/// <summary>
/// The game's side of cross-promo: signs in to the cross-promo service, fetches the campaign list
/// and stores each campaign's banner, then reports level starts and completions so a banner can be
/// chosen around a level. Observers (the cross-promo button) get the button state and the banners
/// to open.
/// </summary>
public class UCPManager : PermanentSingleton<UCPManager>, ISubject, UCP_IClientDependenciesStatic
{
    /// <summary>
    /// Set in the Unity inspector and handed out as is by GetButtonTexture.
    /// </summary>
    [SerializeField]
    private Texture2D _buttonTexture;

    /// <summary>
    /// RegisterObserver skips duplicates, so each observer is notified at most once per call.
    /// </summary>
    private readonly List<IObserver> _observers = new List<IObserver>();
    /// <summary>
    /// Shared with the show-banner manager built in CrossPromoInit, and used by StoreBanner to
    /// write banner files.
    /// </summary>
    private readonly UCP_IClientIO _clientIO = new UCPClientIO();
    private UCP_IWebContentBannerManager _bannerManager;
    /// <summary>
    /// Null until InitRoutine ends; afterwards it holds the last button state sent, returned by
    /// GetStoredButtonArgs.
    /// </summary>
    private UCP_EventArgsGeneric<UCP_IEventIdentifier> _buttonArgs;
    /// <summary>
    /// Stays null when sign-in fails, which is why later requests send an empty string in its
    /// place.
    /// </summary>
    private string _accessToken;
    /// <summary>
    /// Set before the coroutine starts, so a second CrossPromoInit during the requests also returns
    /// early.
    /// </summary>
    private bool _isInitStarted;
    /// <summary>
    /// Set only as InitRoutine's last step before the event; the level methods check it.
    /// </summary>
    private bool _isInitCompleted;

    public event Action OnInitComplited;

    public string PathWebContentStorage
    {
        // For example, persistentDataPath/ucp; StoreBanner creates the folder before each write.
        get { return Path.Combine(Application.persistentDataPath, "ucp"); }
    }

    public string UrlAutorization
    {
        get { return XSFHttpConsts.XSF_URL + "/ucp/authorization"; }
    }

    public string UrlUCPHost
    {
        get { return XSFHttpConsts.XSF_URL + "/ucp"; }
    }

    /// <summary>
    /// Runs once; later calls do nothing. OnInitComplited is raised when the campaigns are in,
    /// also when the service could not be reached (then no campaign is shown).
    /// </summary>
    public void CrossPromoInit()
    {
        if (_isInitStarted)
        {
            return;
        }
        _isInitStarted = true;
        // Must exist before InitRoutine starts, because InitRoutine ends with SetBannersData on
        // it.
        _bannerManager = new UCP_WebContentBannerManager(new UCP_ShowBannerManager(_clientIO));
        _bannerManager.Changed += OnBannerChanged;
        StartCoroutine(InitRoutine());
    }

    public bool IsInitCompleted()
    {
        return _isInitCompleted;
    }

    public UCP_EventArgsGeneric<UCP_IEventIdentifier> GetStoredButtonArgs()
    {
        return _buttonArgs;
    }

    public Texture2D GetButtonTexture()
    {
        return _buttonTexture;
    }

    public void OpenCrossPromoWindow()
    {
        // With no token (init not run or sign-in failed), the window URL carries an empty token.
        Application.OpenURL(UrlUCPHost + "/window?token=" + WWW.EscapeURL(_accessToken ?? string.Empty));
    }

    public void SendLevelStarted(int score, int levelNumber, int time)
    {
        // Before init completes, _bannerManager can still be null (CrossPromoInit not called) or
        // hold no campaigns, so the call is ignored.
        if (!_isInitCompleted)
        {
            return;
        }
        UCP_TaggedLoger.Log("Level " + levelNumber + " started");
        _bannerManager.CheckBannersForShowing(UCP_AdCampaignLocationTypeEnum.Before, levelNumber);
    }

    /// <summary>
    /// The completion is sent to the service before the banner check, as the plugin does.
    /// </summary>
    public void SendLevelCompleted(int score, int levelNumber, int time)
    {
        if (!_isInitCompleted)
        {
            return;
        }
        var form = new WWWForm();
        form.AddField("token", _accessToken ?? string.Empty);
        form.AddField("level", levelNumber);
        form.AddField("score", score);
        form.AddField("time", time);
        // Not awaited: the coroutine only logs a failure or refusal through ParseAnswer, and the
        // banner check below runs at once.
        StartCoroutine(PostRoutine(UrlUCPHost + "/level_completed", form));
        UCP_TaggedLoger.Log("Level " + levelNumber + " completed");
        _bannerManager.CheckBannersForShowing(UCP_AdCampaignLocationTypeEnum.After, levelNumber);
    }

    public void RegisterObserver(IObserver observer)
    {
        if (!_observers.Contains(observer))
        {
            _observers.Add(observer);
        }
    }

    public void RemoveObserver(IObserver observer)
    {
        _observers.Remove(observer);
    }

    public void NotifyObservers<T>(T args)
    {
        // A copy, so an observer may unregister while it is notified.
        foreach (var observer in _observers.ToArray())
        {
            observer.UpdateState(args);
        }
    }

    private IEnumerator InitRoutine()
    {
        var descriptions = new List<UCP_IAdCampaignDescription>();

        var authForm = new WWWForm();
        authForm.AddField("device_id", UIDUtility.GetDeviceID());
        var auth = new WWW(UrlAutorization, authForm);
        // Each yield waits until the request is done; error and text are only read after it.
        yield return auth;
        var authAnswer = ParseAnswer(auth);
        // After a failed sign-in the campaign request is skipped, and init still completes with an
        // empty list.
        if (authAnswer != null)
        {
            _accessToken = authAnswer.GetString("token");

            var form = new WWWForm();
            form.AddField("token", _accessToken);
            form.AddField("platform", InfoAttribute.GetText(PlatformTypeEnum.GooglePlay));
            var campaigns = new WWW(UrlUCPHost + "/campaigns", form);
            yield return campaigns;
            var campaignsAnswer = ParseAnswer(campaigns);
            var list = campaignsAnswer != null ? campaignsAnswer.GetArray("campaigns") : null;
            if (list != null)
            {
                foreach (var item in list)
                {
                    // Array entries that are not JSON objects are skipped.
                    if (item.Obj == null)
                    {
                        continue;
                    }
                    var description = ParseCampaign(item.Obj);
                    // Waiting here keeps downloads one at a time and ensures LocalPathBanner is
                    // set, or left null, before the check below.
                    yield return StartCoroutine(StoreBanner(description));
                    if (description.LocalPathBanner != null)
                    {
                        descriptions.Add(description);
                    }
                }
            }
        }

        UCP_TaggedLoger.Log("Campaigns received: " + descriptions.Count);
        _bannerManager.SetBannersData(descriptions);
        // The button becomes visible only when at least one campaign kept its banner.
        SetButtonState(descriptions.Count > 0);
        _isInitCompleted = true;
        if (OnInitComplited != null)
        {
            OnInitComplited();
        }
    }

    /// <summary>
    /// The answer object, or null (logged) when the request failed or the service refused it.
    /// </summary>
    private JSONObject ParseAnswer(WWW request)
    {
        if (!string.IsNullOrEmpty(request.error))
        {
            UCP_TaggedLoger.LogWarning("Request " + request.url + " failed: " + request.error);
            return null;
        }
        var answer = JSONObject.Parse(request.text);
        // Success means rc equals 0. A body that parses to null, or any other rc, is treated as a
        // refusal.
        if (answer == null || answer.GetNumber("rc") != 0)
        {
            UCP_TaggedLoger.LogWarning("Request " + request.url + " refused: " + request.text);
            return null;
        }
        return answer;
    }

    private UCP_AdCampaignDescription ParseCampaign(JSONObject campaign)
    {
        var id = campaign.GetString("id");
        var location = UCP_AdCampaignLocationTypeEnum.Undefined;
        // Compares the location text with each member's InfoAttribute text. If several match, the
        // last one wins; if none match, it stays Undefined.
        foreach (UCP_AdCampaignLocationTypeEnum type in Enum.GetValues(typeof(UCP_AdCampaignLocationTypeEnum)))
        {
            if (InfoAttribute.GetText(type) == campaign.GetString("location"))
            {
                location = type;
            }
        }
        // JSON numbers come as doubles and the int cast truncates them, so a period of 2.9 becomes
        // 2.
        var policy = new UCP_ShowBannerPolicy(id, (int)campaign.GetNumber("period"), location,
            campaign.GetBoolean("clickable"), (int)campaign.GetNumber("since"));
        return new UCP_AdCampaignDescription(id, campaign.GetString("banner"), policy);
    }

    /// <summary>
    /// Saves the banner under the cache folder; LocalPathBanner stays null when it cannot be loaded.
    /// </summary>
    private IEnumerator StoreBanner(UCP_AdCampaignDescription description)
    {
        var banner = new WWW(description.UrlBanner);
        yield return banner;
        if (!string.IsNullOrEmpty(banner.error))
        {
            UCP_TaggedLoger.LogWarning("Banner " + description.ID + " not loaded: " + banner.error);
            yield break;
        }
        // The query is cut before taking the extension. For campaign 7 with a banner URL ending in
        // b.png?v=3, the file is ucp/7.png; a URL with no extension gives just 7.
        var filePath = Path.Combine(PathWebContentStorage, description.ID + Path.GetExtension(description.UrlBanner.Split('?')[0]));
        _clientIO.CreateDirectory(PathWebContentStorage);
        _clientIO.WriteAllBytes(filePath, banner.bytes);
        // Kept as a file URL rather than a bare path; it stays null on failure, and InitRoutine
        // then drops the campaign.
        description.LocalPathBanner = "file://" + filePath;
    }

    private IEnumerator PostRoutine(string url, WWWForm form)
    {
        var request = new WWW(url, form);
        yield return request;
        // The parsed answer is discarded; the call only logs a failed or refused post.
        ParseAnswer(request);
    }

    private void SetButtonState(bool isVisible)
    {
        // A fresh args object each time, so observers holding the previous one do not see it
        // change.
        _buttonArgs = new UCP_EventArgsGeneric<UCP_IEventIdentifier>();
        _buttonArgs.EventType = UCP_EventEnum.UcpButtonVisibilityStateChanged;
        _buttonArgs.SomeObject = new UCP_EventIdentifier { UcpButtonState = isVisible };
        // Sent whether the state changed or not; InitRoutine calls this once per run.
        NotifyObservers(_buttonArgs);
    }

    private void OnBannerChanged(object sender, UCP_EventArgsGeneric<UCP_IEventIdentifier> e)
    {
        // Banner-manager events pass through unchanged, so observers tell them apart by EventType.
        NotifyObservers(e);
    }
}
