// Stand-in for UniRx's Subject<T>: passes each OnNext/OnError/OnCompleted on to its current subscribers.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public class Subject<T> : IObservable<T>, IObserver<T>
    {
        private readonly List<IObserver<T>> observers = new List<IObserver<T>>();
        private bool stopped;

        public void OnNext(T value)
        {
            if (stopped)
            {
                return;
            }
            foreach (IObserver<T> observer in observers.ToArray())
            {
                observer.OnNext(value);
            }
        }

        public void OnError(Exception error)
        {
            if (stopped)
            {
                return;
            }
            stopped = true;
            IObserver<T>[] current = observers.ToArray();
            observers.Clear();
            foreach (IObserver<T> observer in current)
            {
                observer.OnError(error);
            }
        }

        public void OnCompleted()
        {
            if (stopped)
            {
                return;
            }
            stopped = true;
            IObserver<T>[] current = observers.ToArray();
            observers.Clear();
            foreach (IObserver<T> observer in current)
            {
                observer.OnCompleted();
            }
        }

        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (stopped)
            {
                // A late subscriber gets OnCompleted even when the subject ended with OnError;
                // UniRx's Subject passes that stored error to it instead.
                observer.OnCompleted();
                return Disposable.Empty;
            }
            observers.Add(observer);
            return Disposable.Create(() => observers.Remove(observer));
        }
    }
}
