/*
 * Keeps the queue of pending in-game notifications. Each notification reported as a global event
 * is appended and the list is re-sorted by orderSort. A RegisterNewNotification event is then
 * broadcast so the manager can pull the head. GetNotification peeks at the lowest orderSort
 * without removing it, and the consumer removes it with RemoveNotification after showing it.
 * Cancel events drop the first queued entry with the matching ID.
 */
using System.Collections.Generic;
using UnityEngine;
using CalveVel.Helpers.Singleton;
using BubbleBirds5.GlobalEvents;
using System.Linq;

namespace BubbleBirds5.OwnNotification.Logic
{
    public class OwnNotificationController : PermanentSingleton<OwnNotificationController>
    {
        List<GE_Common.Notification> allNotification = new List<GE_Common.Notification>();

        /// <summary>
        /// One event instance is reused for every report instead of allocating a new one.
        /// </summary>
        GE_Common.RegisterNewNotification cachEvent = new GE_Common.RegisterNewNotification();


        private void OnEnable()
        {
            GEvents.AddListener<GE_Common.Notification>(OnAddNotification);
            GEvents.AddListener< GE_Common.CancelNotification>(OnCancelNotification);
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<GE_Common.Notification>(OnAddNotification);
            GEvents.RemoveListener<GE_Common.CancelNotification>(OnCancelNotification);
        }

        public GE_Common.Notification GetNotification()
        {
            // Returns null on an empty queue, which tells the manager there is nothing to play.
            if (allNotification.Count > 0)
                return allNotification[0];

            return null;
        }

        public void RemoveNotification(GE_Common.Notification notif)
        {
            if (notif != null && allNotification.Contains(notif))
                allNotification.Remove(notif);
        }

        void OnAddNotification(GE_Common.Notification param)
        {
            AddNewNotification(param);
        }

        void OnCancelNotification(GE_Common.CancelNotification param)
        {
            for (int i = 0; i < allNotification.Count; i++)
            {
                var notif = allNotification[i];
                // Only the first notification with this ID is removed, and then the loop stops.
                if (notif.ID == param.idNotification)
                {
                    allNotification.Remove(notif);
                    i--;
                    break;
                }
            }
        }

        void AddNewNotification(GE_Common.Notification addNotification)
        {
            allNotification.Add(addNotification);
            // Ascending order: adding orderSort 2 to [1, 3] gives [1, 2, 3]. List.Sort is not
            // stable, so entries with equal orderSort may change places.
            allNotification.Sort((x, y) => x.orderSort.CompareTo(y.orderSort));
            GEvents.Report(cachEvent, null);
        }

        /// <summary>
        /// Inspector-only test that queues a notification with a 10-coin reward; clicking it opens
        /// the challenges popup.
        /// </summary>
        [ContextMenu("Test")]
        private void Test()
        {
            GE_Common.Notification notification = new GE_Common.Notification();
            notification.icon = Resources.Load<Texture>("Challenges/Red-Hero!");
            notification.title = "title";
            notification.desription = "description";
            notification.onClick = OnClickTest;
            notification.reward = new Controller.Shop.BaseReward(Controller.Shop.TypeReward.Coins, 10);

            AddNewNotification(notification);
        }

        private void OnClickTest()
        {
            var view = Singleton<Controller.Map.MapViewController>.Instance.ChallengesView;
            Challenges.UI.ChallengesPopupParams param = new Challenges.UI.ChallengesPopupParams();
            param.location = "test";
            view.Show(param);
        }
    }

}
