/*
 * Shows queued screen windows one at a time. Callers register an id with a start callback and a
 * priority, and the controller keeps the waiting items ordered by priority. At the end of a frame
 * it passes the head item its data through that callback. The running item ends when CompletedItem
 * is called with its id or when its ItemQueue.Completed runs, and that starts the next one at
 * once. Playback pauses while the loading screen is shown, and the start of a scene load drops
 * every waiting item and ends the current one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BubbleBirds5.Events;
using BubbleBirds5.GlobalEvents;
using CalveVel.Controller;
using CalveVel.Helpers.Singleton;
using UnityEngine;

namespace BubbleBirds5.Queue
{
    /// <summary>
    /// Контроллер показов окон на экране
    /// </summary>
    /// 1) Если приходит новый item и -> id равно текущему - его не добавляем
    /// 2) Если приходит новый item -> id не равно, добавляем в очередь

    public class ShowQueueController : PermanentSingleton<ShowQueueController>
    {
        /// <summary>
        /// Set when an item is taken from the queue and cleared in OnCurItemCompleted; together
        /// with curStartedItem it decides whether a new item may start.
        /// </summary>
        private bool _IsStartedItem = false;
        [SerializeField] private ItemQueue curStartedItem;
        [SerializeField] private List<ItemQueue> _queue = new List<ItemQueue>();
        private bool _IsPlayQueue = true;

        /// <summary>
        /// True only while an item with a non-empty ID is running; items still waiting in _queue do
        /// not count.
        /// </summary>
        public bool IsExistQueue => curStartedItem != null && !string.IsNullOrEmpty(curStartedItem.ID);
        private bool IsCanPlayQueue
        {
            get { return _IsPlayQueue; }
            // Every assignment, even of an unchanged value, restarts or stops the pending start
            // coroutine.
            set
            {
                _IsPlayQueue = value;
                if (_IsPlayQueue)
                    StartQueue();
                else
                    StopQueue();
            }
        }

        private bool CanStartNextItem
        {
            // The next item may start when nothing is running, or when the running item's callback
            // target has been destroyed (IsExist is false), so a window whose owner disappeared
            // without completing does not block the queue. Playback must also be allowed.
            get { return (!_IsStartedItem || curStartedItem == null || !curStartedItem.IsExist) && _IsPlayQueue; }
        }
        private void OnEnable()
        {
            GEvents.AddListener<GE_Common.ChangeShowLoading>(OnLoadingChangeShow);
            // Playback starts paused if the loading screen is already up when the controller is
            // enabled; the setter then starts or stops the coroutine.
            IsCanPlayQueue = !LoadingController.Instance.Showed;
            GEvents.AddListener<GE_Common.SceneLoadComplete>( OnLoadedScene);
            GEvents.AddListener<GE_Common.SceneLoadStart>(OnStartLoadScene);
        }

        private void OnDisable()
        {
            GEvents.RemoveListener<GE_Common.ChangeShowLoading>(OnLoadingChangeShow);
            GEvents.RemoveListener<GE_Common.SceneLoadComplete>(OnLoadedScene);
            GEvents.RemoveListener<GE_Common.SceneLoadStart>(OnStartLoadScene);
        }

  


        /// <summary>
        /// Добавить элемент в очередь на показ
        /// </summary>
        public void RegisterItem(string id, Action<object> onStart, int priority, object data = null)
        {
            AddToQueue(id, onStart, priority, data);
            // Restarting the coroutine on each registration means several registrations in one
            // frame lead to a single start attempt at the end of that frame, after all of them
            // have been sorted in.
            if (IsCanPlayQueue)
                StartQueue();
        }

        /// <summary>
        /// Закрыть элемент очереди
        /// </summary>
        public void CompletedItem(string id)
        {
            // An id that matches the running item finishes it and starts the next one. Any other
            // id cancels that item if it is still waiting, and an unknown id changes nothing.
            if (curStartedItem != null && id == curStartedItem.ID)
            {
                OnCurItemCompleted();
            }
            else
            {
                ItemQueue findItem = _queue.Find(val => val.ID == id);
                if (findItem != null)
                    _queue.Remove(findItem);
            }
        }

        private void OnStartLoadScene(GE_Common.SceneLoadStart data)
        {
            // The string overload matters because StartQueue starts the coroutine by name, and
            // StopCoroutine by name only stops coroutines started that way.
            StopCoroutine("StartQueueCoroutine");
            _queue.Clear();
            // Runs after the clear, so ending the current item finds nothing left to start.
            OnCurItemCompleted();
        }

        private void OnLoadedScene(GE_Common.SceneLoadComplete data)
        {
            // When no item is held, this clears the started flag and already tries the head item;
            // StartQueue then makes another attempt at the end of the frame, and that attempt is
            // still gated by playback.
            CheckActiveCurrentQueue();
            StartQueue();
        }

        /// <summary>
        /// Старт тайм-аута на начало очереди. 
        /// </summary>
        private void StartQueue()
        {
            StopCoroutine("StartQueueCoroutine");
            StartCoroutine("StartQueueCoroutine");
        }

        private void AddToQueue(string id, Action<object> onStart, int priority, object data = null)
        {
            // Registering the running window again is ignored, so it is not shown twice.
            if (curStartedItem != null && curStartedItem.ID == id)
            {
                return;
            }

            // A waiting item with the same id is replaced: its old callback, priority and data are
            // dropped, and the new item is placed by its own priority.
            var findItem = _queue.Find(val => val.ID == id);
            if (findItem != null)
            {
                _queue.Remove(findItem);
            }

            ItemQueue item = new ItemQueue(id, onStart, priority);
            item.SetData(data);
            int idxInsert = -1;
            // Finds the first item with a lower priority and inserts before it, which puts the new
            // item after every item of equal or higher priority. Example: priorities [5, 3, 3, 1]
            // plus a new 3 give index 3, so the list becomes [5, 3, 3, new 3, 1]. If no lower item
            // exists, the new item is appended.
            for (int i = 0; i < _queue.Count; i++)
            {
                if (_queue[i].Priority < priority)
                {
                    idxInsert = i;
                    break;
                }
            }

            if (idxInsert >= 0)
                _queue.Insert(idxInsert, item);
            else
                _queue.Add(item);
        }

        /// <summary>
        /// Корутина запуска очереди. Выполняется на EndOfFrame.
        /// </summary>
        private IEnumerator StartQueueCoroutine()
        {
            // Waiting for the end of the frame lets windows registered later in the same frame be
            // sorted in before the head is picked.
            yield return new WaitForEndOfFrame();
            StartNextItemQueue();
        }

        private void StopQueue()
        {
            StopCoroutine("StartQueueCoroutine");
        }

        private void OnLoadingChangeShow(GE_Common.ChangeShowLoading data)
        {
            // Pausing stops only the pending start; a window that is already running is not
            // interrupted.
            IsCanPlayQueue = !data.isShow;
        }

        private void StartNextItemQueue()
        {
            if (CanStartNextItem)
            {
                if (_queue.Count > 0)
                {
                    _IsStartedItem = true;
                    //Берем первый item очереди и выполняем его
                    curStartedItem = _queue[0];
                    // The item leaves the queue before its callback runs, so CompletedItem for its
                    // id takes the running-item path, and registering the same id during the
                    // callback is ignored.
                    _queue.RemoveAt(0);
                    // A dead item is completed at once, which recurses back into
                    // StartNextItemQueue, so a run of dead items at the head is drained in one
                    // call, one stack level each.
                    if (curStartedItem != null && curStartedItem.IsExist)
                        curStartedItem.Start(OnCurItemCompleted);
                    else
                        OnCurItemCompleted();
                }
            }
        }

        private void CheckActiveCurrentQueue()
        {
            if (curStartedItem == null)
            {
                OnCurItemCompleted();
            }
        }

        /// <summary>
        /// Когда item очереди завершился
        /// </summary>
        private void OnCurItemCompleted()
        {
            _IsStartedItem = false;
            if (curStartedItem != null)
            {
                curStartedItem = null;
            }

            // Tries the next item synchronously, without waiting for the end of a frame, as long
            // as playback is allowed.
            StartNextItemQueue();
        }
    }

    /// <summary>
    /// Holds one queued window: its id, start callback, priority and optional data. Only the id and
    /// priority are Unity-serialized, so only they appear in the Inspector.
    /// </summary>
    [Serializable]
    public sealed class ItemQueue
    {
        [SerializeField] private string _idItem = null;
        private Action<object> _onStart = null;
        private Action _onComplete = null;
        [SerializeField] private int _curPriority = 0;
        private object _data = null;

        public ItemQueue(string id, Action<object> onStart, int priority)
        {
            _idItem = id;
            _onStart = onStart;
            _curPriority = priority;
        }

        public string ID => _idItem;
        public int Priority => _curPriority;
        public object Data => _data;

        /// <summary>
        /// Destroyed Unity objects compare equal to null through Equals, so this becomes false once
        /// the callback's owner is destroyed. A delegate to a static method has a null Target and
        /// also counts as not existing.
        /// </summary>
        public bool IsExist => _onStart != null && _onStart.Target != null && !_onStart.Target.Equals(null);

        /// <summary>
        /// Запустить item queue
        /// </summary>
        /// <param name="onComplete"></param>
        public void Start(Action onComplete)
        {
            // Stored before the callback runs, so Completed already works if it is called from
            // inside _onStart.
            _onComplete = onComplete;
            if (_onStart != null)
            {
                // Rechecks the owner at start time; if it has been destroyed, completing at once
                // lets the controller move on.
                if (_onStart.Target != null && !_onStart.Target.Equals(null))
                    _onStart(Data);
                else
                    Completed();
            }
        }

        public void SetData(object data)
        {
            _data = data;
        }

        /// <summary>
        /// Item очереди закончил свою работу
        /// </summary>
        public void Completed()
        {
            // Before Start has been called there is no completion handler, and the call does
            // nothing.
            if (_onComplete != null)
                _onComplete();
        }
    }
}
