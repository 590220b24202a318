/*
 * Drives the friend picker dialog. ShowDialog stores the request texts and callback, then either
 * fetches friends from the Graph API or, when offline, goes straight to the failure path.
 * GetFriends builds a paged request of 56 users for the list type; for All it sends two requests
 * whose answers arrive separately. GetFBFriendsCallback reads the paging cursors and users, hands
 * them to the view, and hides the loading indicator. When the view reports Done, an app request
 * goes to the picked IDs, and SendCallback turns the returned recipients into FBRequest objects,
 * or null on failure, for the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using BubbleBirds5.Controller;
using BubbleBirds5.Logger;
using BubbleBirds5.View;
using BubbleBirds5.View.Helpers;

using Boomlagoon.JSON;

using Controller;

using Facebook.Unity;

using UnityEngine;

using CalveVel.Controller;
using CalveVel.Helpers;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Singleton;
using CalveVel.Users.Facebook;

using Melteria.Logger.Logic.LogProvider;

using FBManager = CalveVel.Helpers.Http.FBManager;

namespace BubbleBirds5.View.Facebook {
  public class
FBFriendsDialog
: Singleton<FBFriendsDialog> {
  [SerializeField]
  private FBFriendsDialogView   _fbFriendsDialogViewImpl;

  private FBFriendsDialogView   _fbFriendsDialogView;

  /// <summary>
  /// Raised from OnViewClose when the view closes.
  /// </summary>
  public Action         ViewClose;
  /// <summary>
  /// Paging cursors from the last successful response; each success clears both, and a cursor is
  /// kept only when paging links that direction.
  /// </summary>
  private string        _before;
  private string        _after;
  private Action<List<FBRequest>>
                        _callback;
  private string        _title;
  private string        _dialogTitle;
  private string        _okButtonLabel;
  private string        _message;
  private string        _data;
  private FriendsListType
                        _friendsListType;
  /// <summary>
  /// IDs of every user fetched since the last ShowDialog, across list types and pages; SendCallback
  /// uses it to set InGame.
  /// </summary>
  private List<string>  _inGameFriends;
  private string        _resource;
  private CustomLogProvider
                        _logger;
  private bool          _enableLog;

  /// <summary>
  /// Sent as the limit parameter of every friends request.
  /// </summary>
  private const int     FRIENDS_LIMIT = 56;

  public
  FBFriendsDialogView
  View                  {
                          get {
                            return _fbFriendsDialogView;
                          }

                          set {
                            // Unhooking before the swap keeps only the current view subscribed to
                            // Done.
                            RemoveHandlers();
                            _fbFriendsDialogView = value;
                            SetHandlers();
                          }
                        }

  private void
  Awake() {
    _logger = PermanentSingleton<LoggerController>.Instance.Logger;
    // Assigning through the property hooks Done; the Close handler below is attached separately
    // and is not moved by the setter.
    View    = _fbFriendsDialogViewImpl;
    
    View.Close += OnViewClose;
  }

  public void
  OnViewClose() {
    if (ViewClose != null) {
      ViewClose();
    }
  }

  public void
  ShowDialog(string dialogTitle, string okButtonLabel,
      string message, string title, string data,
      FriendsListType type = FriendsListType.Invited,
      Action<List<FBRequest>> callback = null, string resource = "") {
    // This loading indicator is hidden in GetFBFriendsCallback, on a result with data or on
    // failure.
    PermanentSingleton<LoadingController>.Instance.Show("FBFriendsDialog",
                                                        "ShowDialog");
    _callback       = callback;
    _title          = title;
    _message        = message;
    _data           = data;
    // Both cursors are cleared so the first page is fetched.
    _after          = string.Empty;
    _before         = string.Empty;
    _friendsListType
                    = type;
    _dialogTitle    = dialogTitle;
    _resource       = resource;

    View.Title      = _dialogTitle;
    
    View.OkButtonLabel
                    = okButtonLabel;

    if (_inGameFriends == null) {
      _inGameFriends = new List<string>();
    }

    _inGameFriends.Clear();

    // Offline, a null result takes the error branch: the view hides, the callback gets null and a
    // no-internet message is shown.
    if (PermanentSingleton<XSFNetworkManager>.Instance.IsNetworkAvailable) {
      GetFriends();
      // The view is shown right away while the request is still pending.
      _fbFriendsDialogView.Show();
    } else {
      GetFBFriendsCallback();
    }
  }

  private void
  SetHandlers() {
    if (_fbFriendsDialogView != null) {
      _fbFriendsDialogView.Done += FBFriendsDialogViewOnDone;
    }
  }

  private void
  FBFriendsDialogViewOnPreviousPage() {
    // The before cursor is used only when it is present, and _after is cleared so GetFriends sends
    // only the before cursor.
    if (!string.IsNullOrEmpty(_before)) {
      _after = string.Empty;

      PermanentSingleton<LoadingController>.Instance.Show
        ("FBFriendsDialog", "FBFriendsDialogViewOnPreviousPage");

      GetFriends();
    }
  }

  private void
  FBFriendsDialogViewOnNextPage() {
    // Mirrors the previous-page case with the after cursor.
    if (!string.IsNullOrEmpty(_after)) {
      _before = string.Empty;

      PermanentSingleton<LoadingController>.Instance.Show
        ("FBFriendsDialog", "FBFriendsDialogViewOnNextPage");

      GetFriends();
    }
  }

  private void
  FBFriendsDialogViewOnDone(List<FBUserInfo> fbUserInfos) {
    _logger.LogFormat(this, "FBFriendsDialogViewOnDone({0});",
                      fbUserInfos.Count);

    // With no users picked, no request is sent and an empty result is routed through SendCallback,
    // so the caller's callback is still reached through it.
    if (fbUserInfos.Count > 0) {
      var ids = fbUserInfos.Select(fbUserInfo => fbUserInfo.ID).ToList();

	    PermanentSingleton<FBManager>.Instance.AppRequest
	      (message : _message,
	       to      : ids.ToArray(),
	       data    : _data,
	       title   : _title,
	       callback: SendCallback);
      
      // The analytics event depends on this exact title string; any other title is logged as a
      // resource ask with _resource.
      if (_dialogTitle == "Invite Friends") {
        PermanentSingleton<AnalyticsController>.Instance
          .LogInviteFriends(ids);
      } else {
        PermanentSingleton<AnalyticsController>.Instance
         .LogAskedForResources(_resource, ids);
      }
    } else {
      SendCallback(new AppRequestResult(new ResultContainer(string.Empty)));
    }
  }

  private void
  GetFriends() {
    string after = string.Empty;

    if (!string.IsNullOrEmpty(_before)) {
      after = "&before=" + _before;
    }

    // If both cursors were set, after wins because it is assigned second; for example, _before "B"
    // with empty _after gives "&before=B".
    if (!string.IsNullOrEmpty(_after)) {
      after = "&after=" + _after;
    }

    string path = string.Empty;

    switch (_friendsListType) {
    case FriendsListType.Invited:
      path = "me/invitable_friends";
      break;

    case FriendsListType.App:
      path = "me/friends";
      break;

    case FriendsListType.All:
      // The path stays empty so only these two requests go out, not a third.
      path = string.Empty;
      MakeAPIRequest("me/friends",            after);
      MakeAPIRequest("me/invitable_friends",  after);
      break;
    }

    if (!string.IsNullOrEmpty(path)) {
      MakeAPIRequest(path, after);
    }
  }

  private void
  MakeAPIRequest(string request, string append) {
    var fbManager = PermanentSingleton<FBManager>.Instance;

    // For example: me/friends?limit=56&fields=id,name,picture.type(square)&after=X, with the token
    // passed as a parameter.
    fbManager.API($"{request}" +
                  $"?limit={FRIENDS_LIMIT}" +
                  "&fields=id,name,picture.type(square)" +
                  append,
                  HttpMethod.GET,
                  GetFBFriendsCallback,
                  new Dictionary<string, string>
                    { {"access_token", PermanentSingleton<FBManager>
                                        .Instance.FBToken } }
    );
  }

  private void
  GetFBFriendsCallback(IResult result = null) {
    // A null result is what the offline branch of ShowDialog passes.
    if (result != null && string.IsNullOrEmpty(result.Error)) {
      var resultJsonObject = JSONObject.Parse(result.RawResult);
      _before = string.Empty;
      _after  = string.Empty;

      if (resultJsonObject.ContainsKey("paging")) {
        var paging = resultJsonObject.GetObject("paging");

        if (paging != null && paging.ContainsKey("cursors")) {
          if (paging.ContainsKey("previous")) {
            _before = paging.GetObject("cursors").GetString("before");
          }

          if (paging.ContainsKey("next")) {
            _after = paging.GetObject("cursors").GetString("after");
          }
        }
      }

      if (resultJsonObject.ContainsKey("data")) {
        var data  = resultJsonObject.GetArray("data");
        var users = new List<FBUserInfo>();

        foreach (JSONValue friend in data) {
          var user = FBUserInfo.Parse(friend.Obj);

          // InGame is true only for users from the App list.
          user.InGame = _friendsListType == FriendsListType.App;
          users.Add(user);
            
          // IDs are added for every list type, so SendCallback later marks invited users as InGame
          // too.
          _inGameFriends.Add(user.ID);
        }

        // App and Invited fill their own tab and reset the active tab; for All, each of the two
        // responses is passed as All.
        if (_friendsListType == FriendsListType.App ||
            _friendsListType == FriendsListType.Invited) {
          _fbFriendsDialogView.SetData(_friendsListType, users);
          _fbFriendsDialogView.ResetActiveTab();
          PermanentSingleton<LoadingController>.Instance.Hide(
            "FBFriendsDialog",
            "GetFBFriendsCallback((_friendsListType == FriendsListType.App || _friendsListType == FriendsListType.Invited) = true)");

        } else {
          _fbFriendsDialogView.SetData(FriendsListType.All, users);
          PermanentSingleton<LoadingController>.Instance.Hide(
            "FBFriendsDialog",
            "GetFBFriendsCallback");
        }
      }
    } else {
      // This failure path is used for a null result or any result carrying an error.
      _fbFriendsDialogView.HideImmediately();

      if (_callback != null) {
        _callback(null);
      }

      PermanentSingleton<LoadingController>.Instance.Hide("FBFriendsDialog",
                                                          "GetFBFriendsCallback(result == null || string.IsNullOrEmpty(result.Error))");
      
      MessageBox
        .Show(I2.Loc.ScriptLocalization
             .Get(BubbleBirds5.Settings.GameplaySettings.Messages.PleaseConnectToInternet),
             MessageBox.ShowType.onTop,
             MessageBox.MessageBoxIcon.Error,
             MessageBox.MessageBoxButtons.Ok,
             errorType: MessageBox.ErrorPopupType.NoInternet);
    }
  }

  private void
  SendCallback(IResult result) {
    _logger.LogFormat(this, "SendCallback({0});", result.RawResult);

    if (!string.IsNullOrEmpty(result.Error)) {
      _logger.LogError(this, result.Error);

      if (_callback != null) {
        _callback(null);
      }
    } else if (!string.IsNullOrEmpty(result.RawResult)) {
      var to = JSONObject.Parse(result.RawResult);

      if (to.ContainsKey("to")) {
        // The recipients are read as one comma-separated string with quotes stripped; for example,
        // "111,222" gives two requests, for users 111 and 222.
        var rawRequests = to.GetString("to").Split(',');
        var requests    = new List<FBRequest>();

        foreach (var item in rawRequests) {
          var itemString = item.ToString()
                               .Replace("\"", string.Empty);

          var request = new FBRequest() {
            UserID  = itemString,
            InGame  = _inGameFriends.Contains(itemString)
          };

          requests.Add(request);
        }

        if (_callback != null) {
          _callback(requests);
        }
      } else if (_callback != null) {
        _callback(null);
      }
    } else if (_callback != null) {
      _callback(null);
    }
  }

  private void
  RemoveHandlers() {
    if (_fbFriendsDialogView != null) {
      _fbFriendsDialogView.Done -= FBFriendsDialogViewOnDone;
    }
  }

  private void
  OnDestroy() {
    // Only Done is unhooked; the Close subscription made in Awake is left as is.
    RemoveHandlers();
  }
} 

}
