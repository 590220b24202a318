/*
 * Popup that fills a scrollable NGUI table with one MessageItemView per incoming request and per
 * accepted invite. A row's button press is forwarded to OkButtonClicked as a one-element list.
 * ApplyRequests rebuilds every row from a RequestsComponent and an InviteResponseComponent, and
 * RemoveItem drops a single row. The layout refresh runs at the end of the frame in UpdatingView.
 * It counts messages from the current profile held by ProfileController, not from the rows, to
 * choose between the empty-state panel, a partial panel and no panel. The scroll bar shows only
 * when there are more than four rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CalveVel.Helpers.Http;
using CalveVel.Helpers.Network;
using CalveVel.Helpers.Singleton;
using CalveVel.Profile;
using CalveVel.Profile.Requests;
using CalveVel.View.Popups;
using BubbleBirds5.Controller;
using BubbleBirds5.Settings;
using BubbleBirds5.View.Helpers;
using I2.Loc;

namespace BubbleBirds5.View.Messages
{
    /// <summary>
    /// Display the list item of messages
    /// </summary>
    public class MessagesView : PopupAnimated
    {
        #region OkButtonClicked

        /// <summary>
        /// Backing delegate for OkButtonClicked; ClaimItemClick raises it with a new list holding
        /// just the clicked row.
        /// </summary>
        private Action<List<MessageItemView>> _okButtonClickedAction;

        /// <summary>
        /// Ok button clicked event
        /// </summary>
        public event Action<List<MessageItemView>> OkButtonClicked
        {
            add { _okButtonClickedAction += value; }
            remove { _okButtonClickedAction -= value; }
        }

        #endregion

        #region Required variables

        [SerializeField]
        private MessageItemView _messageItemViewPrefab;

        [SerializeField]
        private UIButton _closeButton;

        [SerializeField]
        private UIButton _inviteFriend;

        [SerializeField]
        private UILabel _noMessagesLabel;

        [SerializeField]
        private UITable _itemsTable;

        [SerializeField]
        private UIScrollView _itemsScrollView;

        [SerializeField]
        private UIScrollBar _scrollBar;


        [SerializeField]
        private GameObject _noMessagesContainer;

        [SerializeField]
        private UIWidget _wifiLoading;

        #endregion

        #region Variables

        /// <summary>
        /// Rows currently under _itemsTable; the first ApplyRequests creates the list, so it must
        /// run before RemoveItem(IRequest).
        /// </summary>
        private List<MessageItemView> _items;
        private bool _previousToggleState;
        #endregion

        #region Monobehaviour

        private void Awake()
        {
            _inviteFriend.onClick.Add(new EventDelegate(InviteFriends));
            _closeButton.onClick.Add(new EventDelegate(CloseButtonOnClick));
        }

        private void CloseButtonOnClick() {
            Hide();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Apply all requests
        /// </summary>
        /// <param name="requests">container that have requests</param>
        public void ApplyRequests(RequestsComponent requests, InviteResponseComponent inviteResponseComponent)
        {
            // The first call creates the list; later calls destroy the old rows first, so calling
            // again doesn't duplicate messages.
            if (_items == null)
                _items = new List<MessageItemView>();
            else
                Clear();

            // Rows are added per supported type, asks to this user before grants to them; accepted
            // invites come last.
            foreach (string type in requests.GetSupportedTypes())
            {

                RequestsContainer container = requests.GetRequestsContainer(type);
                if(container != null)
                {
                    foreach (IRequest request in container.AskedMe(requests.Profile.User.Info.ID))
                    {
                        AddNewItem(type, request);
                    }

                    foreach (IRequest request in container.GrantedMe(requests.Profile.User.Info.ID))
                    {
                        //Hide pay gate messages from user box
                        if (container.Type == "paygates")
                        {   
                        }
                        else
                            AddNewItem(type, request);
                    }
                }
            }

            // Accepted invites are added under the fixed type "invite", which AddNewItem matches
            // to build their text.
            foreach (IRequest request in inviteResponseComponent.Container.AcceptedMyInvite())
            {
                AddNewItem("invite", request);
            }

            UpdateView();
        }

        public override void BeforeShow()
        {
            NGUITools.SetActive(gameObject, true);
            // More than four rows need the scroll bar: five rows show it, four hide it.
            NGUITools.SetActive(_scrollBar.gameObject, _items != null && _items.Count > 4);
            // A small non-zero value here and 0 in AfterShow leave the bar at the top once the
            // popup has finished opening.
            _itemsScrollView.verticalScrollBar.value = 0.01f;
        }

        public override void AfterShow()
        {
            base.AfterShow();
            _itemsScrollView.verticalScrollBar.value = 0;
        }
        private void InviteFriends()
        {
            // The Facebook invite runs only when the network manager reports a connection;
            // otherwise an error box of the no-internet type is shown on top.
            if (PermanentSingleton<XSFNetworkManager>.Instance.IsNetworkAvailable)
            {
                PermanentSingleton<FBManager>.Instance.InviteFriends();
            }
            else
            {
                MessageBox.Show(GameplaySettings.Messages.PleaseConnectToInternet, MessageBox.ShowType.onTop, MessageBox.MessageBoxIcon.Error, MessageBox.MessageBoxButtons.Ok, null, null, MessageBox.ErrorPopupType.NoInternet);
            }

        }

        /// <summary>
        /// The text and button label depend on both the request's own kind (ask, grant, invite) and
        /// the container type string. Combinations that match no branch keep empty strings but
        /// still get a row. A paygates grant is the exception: it returns without creating one.
        /// </summary>
        private void AddNewItem(string requestType, IRequest request)
        {
            string message = string.Empty;
            string label = string.Empty;
            switch (request.Type)
            {
                case RequestType.Ask:
                    label = ScriptLocalization.Get("Buttons/Send");
                    if (requestType == "energy")
                    {
                        message = string.Format(ScriptLocalization.Get("CommonView/Messages_AskLife"), request.FromName);
                    }
                    if (requestType == "randombeg")
                    {
                        Debug.LogException(new System.NotImplementedException("Random begging is not implemented yet!"));
                    }
                    if (requestType == "paygates")
                    {
                        message = string.Format(ScriptLocalization.Get("CommonView/Messages_AskKey"), request.FromName);
                    }
                    break;
                case RequestType.Grant:
                    label = ScriptLocalization.Get("Buttons/Claim");
                    if (requestType == "energy")
                    {
                        message = string.Format(ScriptLocalization.Get("CommonView/Messages_SentLives"), request.FromName);
                    }
                    if (requestType == "randombeg")
                    {
                        Debug.LogException(new System.NotImplementedException("Random begging is not implemented yet!"));
                    }
                    if (requestType == "paygates")
                    {
                        // Returning here adds no row for a paygates grant, which agrees with
                        // UpdatingView subtracting those grants from its count.
                        return;
                    }
                    break;
                case RequestType.Invite:
                    if (requestType == "invite")
                    {
                        // The invite text is a fixed format string, and no button label is set for
                        // this case, so the label stays empty.
                        message = string.Format("{0} accepted your invite to game", request.FromName);
                    }
                    break;
            }
            // Instantiates the prefab as a child of the table, so the table lays it out on its
            // next Reposition.
            GameObject go = NGUITools.AddChild(_itemsTable.gameObject, _messageItemViewPrefab.gameObject);
            MessageItemView itemView = go.GetComponent<MessageItemView>();
            itemView.RequestType = requestType;
            itemView.Message = message;
            itemView.ButtonLabel = label;
            itemView.Request = request;
            // Subscribed here and unsubscribed in RemoveItem or Clear before the row is destroyed.
            itemView.ClaimButtonClick += ClaimItemClick;
            itemView.SetUserId(request.FromID);
            _items.Add(itemView);
        }

        public void RemoveItem(IRequest request)
        {
            // Matches rows by IRequest.Equals; when nothing matches, item is null and only the
            // layout refresh runs.
            RemoveItem(_items.Find(x => x.Request.Equals(request)));
        }

        private void RemoveItem(MessageItemView item)
        {
            if (item != null)
            {
                item.ClaimButtonClick -= ClaimItemClick;
                // Destroy takes effect later in the frame; the table is repositioned only after
                // WaitForEndOfFrame in UpdatingView.
                Destroy(item.gameObject);
                _items.Remove(item);
            }
            UpdateView();
        }
        public override void AfterHide()
        {
            base.AfterHide();
            NGUITools.SetActive(gameObject, false);
        }

        public void Clear()
        {
            if (_items != null)
            {
                // Each row is unsubscribed and destroyed, then the list is emptied; the list
                // object itself is kept for reuse.
                int count = _items.Count;
                for (int i = 0; i < count; i++)
                {
                    _items[i].ClaimButtonClick -= ClaimItemClick;
                    Destroy(_items[i].gameObject);
                }

                _items.Clear();
            }
        }

        private void UpdateView()
        {
            // Coroutines can't start on an inactive object, so the refresh is skipped while
            // hidden; OnEnable starts it when the popup is activated again.
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(UpdatingView());
            }

            // Same threshold as BeforeShow: the scroll bar shows for five rows or more.
            NGUITools.SetActive(_scrollBar.gameObject, _items != null && _items.Count > 4);
        }

        private void OnEnable()
        {
            StartCoroutine(UpdatingView());
        }


        private IEnumerator UpdatingView()
        {
            
            //صبر کردن تا پایان فریم فعلی
            yield return new WaitForEndOfFrame();

            // Counts all requests and invite responses in the current profile, then subtracts
            // paygates grants to this user because those get no row. For example, 5 requests plus
            // 1 response minus 2 paygates grants gives 4, which hides the container.
            int itemsCount = PermanentSingleton<ProfileController>.Instance.Current.Requests.RequestsCount + PermanentSingleton<ProfileController>.Instance.Current.InviteResponse.ResponsesCount;
            RequestsContainer container = PermanentSingleton<ProfileController>.Instance.Current.Requests.GetRequestsContainer("paygates");
            if(container != null){
                itemsCount -= container.GrantedMe(PermanentSingleton<ProfileController>.Instance.Current.Requests.Profile.User.Info.ID).Count();
            }
            // A count of 0 shows the container with the no-messages label and the invite button; 1
            // to 3 show the container without them; anything more hides the container.
            if (itemsCount == 0)
            {
                NGUITools.SetActive(_noMessagesContainer, true);   
                NGUITools.SetActive(_noMessagesLabel.gameObject, true);   
                NGUITools.SetActive(_inviteFriend.gameObject, true);   

            }
            else if (itemsCount > 0 && itemsCount <= 3)
            {
                NGUITools.SetActive(_noMessagesContainer, true);
                NGUITools.SetActive(_noMessagesLabel.gameObject, false);
                NGUITools.SetActive(_inviteFriend.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(_noMessagesContainer, false);

            }

            // Repositions now and flags another reposition on the table's next update, then resets
            // the scroll view to its start.
            _itemsTable.Reposition();
            _itemsTable.repositionNow = true;
            _itemsScrollView.ResetPosition();
          
        }

        /// <summary>
        /// The bool from the row is ignored; every click produces a new one-element list for the
        /// handler.
        /// </summary>
        private void ClaimItemClick(MessageItemView messageItemView, bool b)
        {
            if (_okButtonClickedAction != null)
            {
                _okButtonClickedAction(new List<MessageItemView>{messageItemView});
            }
        }

        #endregion

    }
}
