// Stand-in for UniRx's Disposable, CompositeDisposable and the AddTo extension: groups subscriptions to end them together.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
    public static class Disposable
    {
        public static readonly IDisposable Empty = new ActionDisposable(null);

        public static IDisposable Create(Action disposeAction)
        {
            return new ActionDisposable(disposeAction);
        }

        private class ActionDisposable : IDisposable
        {
            private Action action;

            public ActionDisposable(Action action)
            {
                this.action = action;
            }

            public void Dispose()
            {
                Action current = action;
                action = null;
                if (current != null)
                {
                    current();
                }
            }
        }
    }

    /// <summary>
    /// Disposes what it holds on Dispose or Clear; once disposed, whatever is added is disposed at once.
    /// </summary>
    public class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        private readonly List<IDisposable> items = new List<IDisposable>();
        private bool isDisposed;

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Add(null) is accepted here, and the failure only shows when the group is cleared or
        /// disposed; UniRx's CompositeDisposable throws ArgumentNullException on Add instead.
        /// </summary>
        public void Add(IDisposable item)
        {
            if (isDisposed)
            {
                item.Dispose();
                return;
            }
            items.Add(item);
        }

        public bool Remove(IDisposable item)
        {
            if (!items.Remove(item))
            {
                return false;
            }
            item.Dispose();
            return true;
        }

        public void Clear()
        {
            IDisposable[] current = items.ToArray();
            items.Clear();
            foreach (IDisposable item in current)
            {
                item.Dispose();
            }
        }

        public void Dispose()
        {
            isDisposed = true;
            Clear();
        }

        public bool Contains(IDisposable item)
        {
            return items.Contains(item);
        }

        public void CopyTo(IDisposable[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// This walks the live list, so adding or removing during a loop throws here; UniRx's
        /// CompositeDisposable hands out an enumerator over a copy instead.
        /// </summary>
        public IEnumerator<IDisposable> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }
    }
}
