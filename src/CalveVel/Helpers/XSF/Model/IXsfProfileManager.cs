/*
 * Declares profile and social calls against an XSF server: auth cookie, profile values, user data,
 * leaderboards, invitations, and gift requests that can be asked for, ignored, accepted, granted
 * or confirmed. Each call reports through an Action<HttpResult>. Most calls also take a Hashtable
 * or object supplied by the caller. SetDependency supplies the server reference.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using CalveVel.Helpers.Http;

namespace CalveVel.Helpers.XSF.Model {
	public interface IXsfProfileManager {
		/// <summary>
		/// Read-only; no member of this interface sets it.
		/// </summary>
		bool IsAnonimusCookieExist { get; }

		void SetDependency(ICustomXsfServer serverReference);
		void GetAuthCookie(Action<HttpResult> onGetAuthCookieCallback);
		void GetProfileValue(List<string> list, Action<HttpResult> onGetPushTokenCallback, object requestObject);
		void InitXsfProfile(Action<HttpResult> initXsfCallback, Hashtable table);
		void AddProfileValueToList(Dictionary<string, object> pushTokensKey, Action<HttpResult> setProfileValueCallback, object onSendPushTokenToServer);
		void GetUserData(string id, Action<HttpResult> loadUserDataCallback, Hashtable table);
		void UpdateToken(Action<HttpResult> responseCallback);
		/// <summary>
		/// This overload takes two int arguments ahead of the callback, so callers must keep that
		/// argument order.
		/// </summary>
		void GetUserData(string id, int loadUserDataCallback, int iconHeight, Action<HttpResult> action, Hashtable table);
		void GetProfile(Action<HttpResult> getProfileCallback, object httpResultClientRequestObject);
		void SetProfileValue(Dictionary<string, object> dictionary, Action<HttpResult> onSendPushTokenToServer, object requestObject);
		/// <summary>
		/// Takes a level id, an int count and a bool, in that order, before the callback.
		/// </summary>
		void GetLeaderBoard(string levelId, int count, bool b, Action<HttpResult> getLeaderBoardCallback, Hashtable table);
		void InviteFriend(string[] toArray, Action<HttpResult> inviteFriendsCallback, object p2);
		void AskGift(string[] toUsersIds, string typeName, Action<HttpResult> requestCallback, Hashtable table);
		void AskGiftUninvited(string[] toUsersIds, string typeName, Action<HttpResult> requestCallback, Hashtable table);
		void IgnoreGiftRequest(string[] fromUsersIds, string typeName, Action<HttpResult> requestCallback, Hashtable table);
		void ClearInvitedFriend(string[] toUsersIds, Action<HttpResult> requestCallback, Hashtable table);
		void CheckGifts(Action<HttpResult> checkCallback, Hashtable table);
		/// <summary>
		/// Unlike the other gift calls, this takes an array of type names, not a single typeName
		/// string.
		/// </summary>
		void AcceptGiftRequest(string[] fromUsersIds, string[] typeNames, Action<HttpResult> requestCallback, Hashtable table);
		void GrantGift(string[] toUsersIds, string typeName, Action<HttpResult> requestCallback, Hashtable table);
		void ConfirmGift(string[] toUsersIds, string typeName, Action<HttpResult> requestCallback, Hashtable table);
	}
}
