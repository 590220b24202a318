// Stand-in for UniRx's Observable.Timer/EveryUpdate, the Subscribe(onNext) extension and the MainThreadDispatcher that drives them from the frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public static class Observable
    {
        /// <summary>Gives 0 once, after the time given (scaled game time), then completes.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return new FrameObservable((float)dueTime.TotalSeconds, -1f);
        }

        /// <summary>Gives 0 after dueTime, then 1, 2 ... every period.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period)
        {
            return new FrameObservable((float)dueTime.TotalSeconds, (float)period.TotalSeconds);
        }

        /// <summary>Gives 0, 1, 2 ... once a frame.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return new FrameObservable(0f, 0f);
        }

        private class FrameObservable : IObservable<long>
        {
            private readonly float dueTime;
            private readonly float period;

            public FrameObservable(float dueTime, float period)
            {
                this.dueTime = dueTime;
                this.period = period;
            }

            public IDisposable Subscribe(IObserver<long> observer)
            {
                return MainThreadDispatcher.Schedule(new MainThreadDispatcher.FrameItem(observer, dueTime, period));
            }
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return source.Subscribe(new ActionObserver<T>(onNext));
        }

        private class ActionObserver<T> : IObserver<T>
        {
            private readonly Action<T> onNext;

            public ActionObserver(Action<T> onNext)
            {
                this.onNext = onNext;
            }

            public void OnNext(T value)
            {
                onNext(value);
            }

            public void OnError(Exception error)
            {
                throw error;
            }

            public void OnCompleted()
            {
            }
        }
    }

    /// <summary>Hidden object kept across scenes whose Update steps the timers and frame streams.</summary>
    public class MainThreadDispatcher : MonoBehaviour
    {
        private static MainThreadDispatcher instance;
        private static readonly List<FrameItem> items = new List<FrameItem>();

        internal static IDisposable Schedule(FrameItem item)
        {
            if (instance == null)
            {
                var go = new GameObject("MainThreadDispatcher");
                go.hideFlags = HideFlags.HideInHierarchy;
                instance = go.AddComponent<MainThreadDispatcher>();
                DontDestroyOnLoad(go);
            }
            items.Add(item);
            return Disposable.Create(() => items.Remove(item));
        }

        private void Update()
        {
            foreach (FrameItem item in items.ToArray())
            {
                if (items.Contains(item) && item.Step(Time.deltaTime))
                {
                    items.Remove(item);
                }
            }
        }

        private void OnDestroy()
        {
            // The scheduled items end with the object that runs them.
            if (instance == this)
            {
                instance = null;
                items.Clear();
            }
        }

        internal class FrameItem
        {
            private readonly IObserver<long> observer;
            private readonly float period;
            private float due;
            private float elapsed;
            private long count;

            public FrameItem(IObserver<long> observer, float dueTime, float period)
            {
                this.observer = observer;
                this.period = period;
                due = dueTime;
            }

            /// <summary>Advances by one frame; true when the item has finished.</summary>
            public bool Step(float deltaTime)
            {
                elapsed += deltaTime;
                if (elapsed < due)
                {
                    return false;
                }
                observer.OnNext(count++);
                if (period < 0f)
                {
                    observer.OnCompleted();
                    return true;
                }
                due += period;
                return false;
            }
        }
    }
}
