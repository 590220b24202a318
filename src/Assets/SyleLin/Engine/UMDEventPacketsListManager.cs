/*
 * Keeps pending events in a list capped at 1024 and mirrors it to storage through
 * UMDEventPacketsIO. The constructor loads the stored list before it starts a coroutine that saves
 * the whole list every ten real-time seconds. Add evicts the oldest entries, appends the new one,
 * and raises ElementsWereAdded with an immediate-send flag that is set for app-closed and
 * app-paused events. Load and save errors are logged and never thrown.
 */
using Assets.SyleLin.Const;
using Assets.SyleLin.Engine.DebugTools;
using Assets.SyleLin.Engine.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SyleLin.Engine
{
    public class UMDEventPacketsListManager : IEnumerable<IUMDEvent>
    {
        readonly IUMDEventPacketsIO _packetsIo;
		public event EventHandler<ElementsWereAddedEventArgs> ElementsWereAdded;

        public UMDEventPacketsListManager(IUMDEventPacketsQueryManagerOptions queryOptions)
        {
            _packetsIo = new UMDEventPacketsIO(queryOptions);
            Load();
            // Started after Load, so every Save sees either the loaded list or an empty one.
            queryOptions.UnityHelper.StartCoroutine(SavePackagesCycle());
        }

        private List<IUMDEvent> UMDEventPackageList { get; set; }

        public int Count => UMDEventPackageList.Count;
        public IEnumerator<IUMDEvent> GetEnumerator() => UMDEventPackageList.GetEnumerator();

		public bool Contains(IUMDEvent package) => UMDEventPackageList.Contains(package);

        public void Add(IUMDEvent package)
        {
            // Evicts from the front; for example, with 1024 stored, entry 0 is removed and the
            // append brings the count back to 1024.
            while (UMDEventPackageList.Count >= 1024)
            {
                UMDEventPackageList.Remove(UMDEventPackageList[0]);
            }

            UMDEventPackageList.Add(package);

            var emmidiate = false;

            // Null events, and events whose Parameters is null, never request immediate sending.
            if (package != null && package.Parameters != null)
            {
                // Force saving events
                var eventType = package.EventType;
                // An exact, case-sensitive comparison with the enum member names.
                emmidiate |= (eventType == UMDDefaultEventTypes.AppClosedEvent.ToString() || eventType == UMDDefaultEventTypes.AppPausedEvent.ToString());
            }

            OnElementsWereAdded(emmidiate, package);
        }

        public void Remove(IUMDEvent package)
        {
            if (!UMDEventPackageList.Contains(package))
            {
                return;
            }

            UMDEventPackageList.Remove(package);
        }

        public void Clear()
        {
            UMDEventPackageList.Clear();
        }

		void OnElementsWereAdded(bool emmidiate, IUMDEvent package)
		{
			if (ElementsWereAdded == null) return;
			var args = new ElementsWereAddedEventArgs { EmmidiateSend = emmidiate, Package = package };
			ElementsWereAdded(this, args);
		}

        private IEnumerator SavePackagesCycle()
        {
            while (true)
            {
                // The realtime wait ignores Time.timeScale, so saving continues while the time
                // scale is zero.
                yield return new WaitForSecondsRealtime(10);
                Save();
            }
        }

        public void Save()
		{
			// Exceptions are swallowed so that one failed save cannot end the save coroutine.
			try
			{
				_packetsIo.Save(UMDEventPackageList);
			}
			catch (UMDEventPacketsIOException e)
			{
				UMDLogger.LogError("#UMD", e.Message, 1);
			}
			catch(Exception e)
			{
				var msg = $"Unhandled exception: {e.Message}";
				UMDLogger.LogError("#UMD", msg, 1);
			}
		}

        private void Load()
        {
            try
            {
                UMDEventPackageList = _packetsIo.Load();
            }
            catch (UMDEventPacketsIOException e)
            {
                UMDLogger.LogError("#UMD", e.Message, 1);
            }
			catch (Exception e)
			{
				var msg = $"Unhandled exception: {e.Message}";
				UMDLogger.LogError("#UMD", msg, 1);
			}
			finally
			{
				// Guarantees a non-null list after a failed or null load, which Count, Add and
				// enumeration rely on.
				if (UMDEventPackageList == null)
				{
					UMDEventPackageList = new List<IUMDEvent>();
				}
			}
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ElementsWereAddedEventArgs : EventArgs
    {
        public bool EmmidiateSend { get; set; }
        public IUMDEvent Package { get; set; }
    }
}
