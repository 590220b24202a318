/*
 * Drives the messages screen: it fetches pending requests through RequestsManager, stores them in
 * the current profile and hands them to MessagesView for display. When the player confirms
 * selected items, non-invite requests go to Accept and invite requests go to Clean, and both
 * results return to AcceptCallback. Invite items then pass through AcceptInviteFriends to
 * ClearInviteCallback, while other items are applied directly. Each applied item is removed from
 * the view, answered or confirmed, and logged. After applying, the request lists are fetched again
 * into the profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static BubbleBirds5.GlobalEvents.GE_Challenges;
using BubbleBirds5.View.Messages;
using Controller;
using UnityEngine;
using CalveVel.Controller;
using CalveVel.Controller.Reward;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using CalveVel.Profile.Requests;

namespace BubbleBirds5.Controller
{
    public class MessagesViewController : Singleton<MessagesViewController>
    {
        /// <summary>
        /// SetHandlers and RemoveHandlers tolerate this being null, but Show and the Apply methods
        /// use it without a check.
        /// </summary>
        [SerializeField]
        private MessagesView _view;

        /// <summary>
        /// Handlers are set before the first Check; CheckGiftsCallback then stores the response in
        /// the profile and pushes it to the view.
        /// </summary>
        public override void Init()
        {
            SetHandlers();

            PermanentSingleton<RequestsManager>.Instance.Check(CheckGiftsCallback);
        }

        public void Show()
        {
            _view.Clear();
            _view.Show();
            // Only Facebook users fetch fresh requests each time the screen opens; other users see
            // what the profile already holds from the last fetch.
            if (PermanentSingleton<ProfileController>.Instance.Current.User.Type == CalveVel.Users.UserType.Facebook)
                PermanentSingleton<RequestsManager>.Instance.Check(CheckGiftsCallback);
            else
            {
                ApplyRequestsToView();
            }
        }

        public override void Dispose()
        {
            RemoveHandlers();
            base.Dispose();
        }

        private void SetHandlers()
        {
            if (_view != null)
            {
                // Removing before adding keeps a single subscription even if SetHandlers runs more
                // than once.
                _view.OkButtonClicked -= ViewOnOkButtonClicked;
                _view.OkButtonClicked += ViewOnOkButtonClicked;
            }

            // This subscription is made whether or not the view is set.
            PermanentSingleton<RequestsManager>.Instance.CheckResponeRecived -= InstanceOnCheckResponeRecived;
            PermanentSingleton<RequestsManager>.Instance.CheckResponeRecived += InstanceOnCheckResponeRecived;
        }

        /// <summary>
        /// Forwards any check response announced by the manager to CheckRequestsCallback, which
        /// updates the profile data but does not redraw the view.
        /// </summary>
        private void InstanceOnCheckResponeRecived(string s)
        {
            CheckRequestsCallback(s, null);
        }

        /// <summary>
        /// Non-invite messages are accepted as a batch and invite messages are cleaned as a
        /// separate batch. Each call passes only its own items, so each callback sees its own
        /// batch.
        /// </summary>
        private void ViewOnOkButtonClicked(List<MessageItemView> requests)
        {
            if (requests != null && requests.Count > 0)
            {
                // ids is filtered by the item's RequestType string while requestIDs is filtered by
                // the request's enum type, and a batch is sent only when both pick the same
                // nonzero number of items. Example: three items, one an invite by both tests, give
                // two ids and two sender IDs, so Accept runs with two; the invite pass then finds
                // one and one, so Clean runs.
                List<string> ids = new List<string>(requests.
                    Select(x => x.RequestType).
                    Where(x => x != "invite"));
                List<string> requestIDs = new List<string>(requests.Where(x => x.Request.Type != RequestType.Invite).Select(x => x.Request.FromID));

                if (ids.Count == requestIDs.Count && ids.Count > 0)
                {
                    PermanentSingleton<RequestsManager>.Instance.Accept(ids.ToArray(), requestIDs.ToArray(), AcceptCallback, requests.Where(x => x.Request.Type != RequestType.Invite).ToList());
                }

                ids = new List<string>(requests.
                    Select(x => x.RequestType).
                    Where(x => x == "invite"));
                requestIDs = new List<string>(requests.Where(x => x.Request.Type == RequestType.Invite).Select(x => x.Request.FromID));
                if (ids.Count == requestIDs.Count && ids.Count > 0)
                {
                    PermanentSingleton<RequestsManager>.Instance.Clean(requestIDs.ToArray(), AcceptCallback, requests.Where(x => x.Request.Type == RequestType.Invite).ToList());
                }

                // The reported number is the size of the whole selection, invites included, and it
                // is reported whether or not either batch was sent.
                var sendLives = new SendLives() {number = requests.Count};
                GlobalEvents.GEvents.Report(sendLives);
            }
            else
            {
                // With null data the callback finds no item list and returns without doing
                // anything.
                AcceptCallback(true, null);
            }
        }

        /// <summary>
        /// b is the success flag and o is the item list passed along with the request; on failure,
        /// or when o is not a list of MessageItemView, nothing happens.
        /// </summary>
        private void AcceptCallback(bool b, object o)
        {
            if (b)
            {
                List<MessageItemView> items = o as List<MessageItemView>;
                if (items != null)
                {
                    // If the batch holds any invite, the whole list goes to AcceptInviteFriends
                    // and is applied later in ClearInviteCallback; the Accept path passes only
                    // non-invite items, so it normally takes the else branch.
                    var inviteResponse = new List<IRequest>(items.Select(x => x.Request).Where(x => x.Type == RequestType.Invite));

                    if (inviteResponse.Count > 0)
                    {
                        var inviteResponseFriendsIDs = new List<string>(inviteResponse.Select(x => x.FromID));

                        PermanentSingleton<RequestsManager>.Instance.AcceptInviteFriends(inviteResponseFriendsIDs.ToArray(), ClearInviteCallback, items);
                    }
                    else
                    {
                        for (int i = 0, count = items.Count; i < count; i++)
                        {
                            ApplyRequest(items[i]);
                        }

                        // Refreshes the profile's request data after the items are applied; the
                        // view changes only through the RemoveItem calls.
                        PermanentSingleton<RequestsManager>.Instance.Check(CheckRequestsCallback);
                    }
                }
            }
        }

        /// <summary>
        /// Runs after invite friends are accepted. It applies every item it was given, then
        /// refreshes the request lists.
        /// </summary>
        private void ClearInviteCallback(bool b, object o)
        {
            if (b)
            {
                List<MessageItemView> items = o as List<MessageItemView>;
                if (items != null)
                {
                    for (int i = 0, count = items.Count; i < count; i++)
                    {
                        ApplyRequest(items[i]);
                    }
                }
                PermanentSingleton<RequestsManager>.Instance.Check(CheckRequestsCallback);
            }
        }

        /// <summary>
        /// Both the requests and invite-response components are initialised from the same response
        /// string; unlike CheckGiftsCallback, the view is not redrawn here.
        /// </summary>
        private void CheckRequestsCallback(string s, object o)
        {
            PermanentSingleton<ProfileController>.Instance.Current.Requests.Init(s);
            PermanentSingleton<ProfileController>.Instance.Current.InviteResponse.Init(s);
        }

        private void ApplyRequest(MessageItemView item)
        {
            // Request types other than Ask, Grant and Invite fall through the switch and stay in
            // the view.
            switch (item.Request.Type)
            {
                case RequestType.Ask:
                    ApplyAskRequest(item);
                    break;
                case RequestType.Grant:
                    ApplyGrantRequest(item);
                    break;
                case RequestType.Invite:
                    ApplyInviteRequest(item);
                    break;
            }
        }

        private void ApplyInviteRequest(MessageItemView item)
        {
            // Only items whose RequestType string is "invite" earn 50 coins and are removed; other
            // Invite-typed items stay in the view.
            if (item.RequestType == "invite")
            {
                List<Shop.BaseReward> rewards = new List<Shop.BaseReward>();
                rewards.Add(new Shop.BaseReward(Shop.TypeReward.Coins, 50));
                
                PermanentSingleton<Shop.RewardApplyController>.Instance.ApplyRewards(rewards, new Shop.InfoApplyReward()
                {
                    title = string.Empty,
                    description = "Friend successfully invited!"
                });

                _view.RemoveItem(item.Request);
            }
        }

        private void ApplyAskRequest(MessageItemView item)
        {
            // An ask is answered by granting the same resource type back to the sender, then
            // logged as sent.
            _view.RemoveItem(item.Request);
            PermanentSingleton<RequestsManager>.Instance.Grant(item.RequestType, new string[] { item.Request.FromID });
            PermanentSingleton<AnalyticsController>.Instance.LogResourceSent(item.RequestType, item.Request.FromID);
        }
        private void ApplyGrantRequest(MessageItemView item)
        {
            // Only "energy" gives a reward, one unit of energy; "randombeg" is just removed, and
            // any other string keeps its item in the view. Every grant is still confirmed and
            // logged as received below.
            if (item.RequestType == "energy")
            {
                RewardController.Instance.ApplyReward(RewardApplier.Default, new CalveVel.Model.Rewards.EnergyReward(1, true));
                _view.RemoveItem(item.Request);
            }
            else if (item.RequestType == "randombeg")
            {
                _view.RemoveItem(item.Request);
            }

            PermanentSingleton<RequestsManager>.Instance.Confirm(item.RequestType, new string[] { item.Request.FromID });
            PermanentSingleton<AnalyticsController>.Instance.LogResourceReceived(item.RequestType, item.Request.FromID);
        }

        /// <summary>
        /// Used by Init and Show; stores the response in the profile like CheckRequestsCallback,
        /// then redraws the view from it.
        /// </summary>
        private void CheckGiftsCallback(string s, object o)
        {
            PermanentSingleton<ProfileController>.Instance.Current.Requests.Init(s);
            PermanentSingleton<ProfileController>.Instance.Current.InviteResponse.Init(s);
            ApplyRequestsToView();
        }

        private void ApplyRequestsToView() 
        {
            RequestsComponent component = PermanentSingleton<ProfileController>.Instance.Current.Requests;

            _view.ApplyRequests(component, PermanentSingleton<ProfileController>.Instance.Current.InviteResponse);
        }

        private void RemoveHandlers()
        {
            if (_view != null)
            {
                _view.OkButtonClicked -= ViewOnOkButtonClicked;
            }

            // The manager's handler is removed only when PermanentSingleton reports that an
            // instance exists.
            if (PermanentSingleton<RequestsManager>.Exist)
            {
                PermanentSingleton<RequestsManager>.Instance.CheckResponeRecived -= InstanceOnCheckResponeRecived;
            }
        }
    }
}
