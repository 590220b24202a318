/*
 * Tracks internet reachability through the shared InternetReachabilityVerifier and turns it into
 * callbacks and a global event. Init subscribes to the verifier's status changes, and Dispose
 * removes that subscription and drops pending requests. CheckNetworkState queues an optional
 * callback and starts a coroutine that waits for the verifier's verified status. SendCallbacks
 * then passes the current availability to each queued request. Separately, NetworkStateChanged
 * raises a NetworkStateChange event whenever the verified state flips.
 */
using System;
using CalveVel.Helpers.Singleton;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

namespace CalveVel.Helpers.Network
{
    public class XSFNetworkManager : PermanentSingleton<XSFNetworkManager>
    {
        private InternetReachabilityVerifier _ivreInstance;
        /// <summary>
        /// Last availability reported as an event; it starts false, so a first non-verified status
        /// is not reported and the first verified one is.
        /// </summary>
        private bool _reportedNetworkState;
        private readonly List<NetCheckRequest> _requestsPool = new List<NetCheckRequest>();
        
        public override void Init()
        {
            base.Init();
            _ivreInstance = InternetReachabilityVerifier.Instance;
            _ivreInstance.statusChangedDelegate += NetworkStateChanged;
        }

        public bool IsNetworkAvailable => _ivreInstance.status == InternetReachabilityVerifier.Status.NetVerified;

        public void CheckNetworkState(Action<bool, object> checkCallback = null, object callBackObject = null)
        {
            // A null callback is not queued, but the check still runs.
            if (checkCallback != null)
            {
                _requestsPool.Add(new NetCheckRequest(checkCallback, callBackObject));
            }
            StartCoroutine(CheckNetworkStateCoroutine());
        }

        public override void Dispose()
        {
            _ivreInstance.statusChangedDelegate -= NetworkStateChanged;
            _requestsPool.Clear();
            base.Dispose();
        }

        private IEnumerator CheckNetworkStateCoroutine()
        {
            if (BuildDataSettings.Get.LogNetworkActivity)
            {
                Debug.Log($"{DateTime.Now:hh:mm:ss}<color=white>Check network</color>");
            }
            // Suspends until the verifier's own wait coroutine finishes, so no callback is sent
            // before then.
            yield return StartCoroutine(_ivreInstance.waitForNetVerifiedStatus());
            if (BuildDataSettings.Get.LogNetworkActivity)
            {
                Debug.Log($"{DateTime.Now:hh:mm:ss}<color=white>Check network COMPLETE</color>");
            }
            SendCallbacks();
        }

        private void SendCallbacks()
        {
            // Every running check ends here, so the first coroutine to finish delivers the
            // requests queued by all calls, and later ones return early. Copying and then clearing
            // the pool lets a callback queue a new request without changing the list being
            // enumerated.
            if(_requestsPool.Count == 0)
                return;
            var requests = new List<NetCheckRequest>(_requestsPool);
            _requestsPool.Clear();
            foreach (var item in requests.Where(item => item.CheckCallback != null))
            {
                item.CheckCallback(IsNetworkAvailable, item.CallBackObject);
            }
        }

        private void NetworkStateChanged(InternetReachabilityVerifier.Status newstatus)
        {
            if (_reportedNetworkState != (newstatus == InternetReachabilityVerifier.Status.NetVerified))
            {
                _reportedNetworkState = (newstatus == InternetReachabilityVerifier.Status.NetVerified);
                var e = new BubbleBirds5.GlobalEvents.GE_Common.NetworkStateChange();
                e.isNetworkAvaliable = newstatus == InternetReachabilityVerifier.Status.NetVerified;
                BubbleBirds5.GlobalEvents.GEvents.Report(e, null);
            }
        }
    }

    /// <summary>
    /// Pairs a check callback with the caller-supplied object that is passed back to it.
    /// </summary>
    class NetCheckRequest
    {
        public NetCheckRequest(Action<bool, object> checkCallback, object callBackObject)
        {
            CheckCallback = checkCallback;
            CallBackObject = callBackObject;
        }

        public Action<bool, object> CheckCallback { get; private set; }

        public object CallBackObject { get; private set; }
    }
}
