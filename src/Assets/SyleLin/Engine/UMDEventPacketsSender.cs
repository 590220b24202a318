/*
 * Delivers queued event packages to the server and removes them once sent. An ordinary add starts
 * a Unity coroutine that, every check interval while the device is online, selects queued packages
 * whose retry backoff has elapsed, up to an in-flight cap, and sends them one by one or as a bulk
 * request. App closed or paused packages skip that loop and are sent at once. Request callbacks
 * clear the in-flight list, remove delivered packages and drop failed ones whose backoff has grown
 * past the maximum, all under a lock on the in-flight list.
 */
using Assets.SyleLin.Engine.Const;
using Assets.SyleLin.Engine.DebugTools;
using Assets.SyleLin.Engine.Interfaces;
using Assets.SyleLin.Engine.Protocol;
using Assets.SyleLin.Engine.Requests;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.SyleLin.Engine
{
    public class UMDEventPacketsSender
    {
        #region Fields

        /// <summary>
        /// Infrastructure option object
        /// </summary>
        private readonly IUMDSendEventPacketRequestOptions _options;

        /// <summary>
        /// Event package manager
        /// </summary>
        private readonly UMDEventPackesListManager _umdEventPackesListManager;

        /// <summary>
        /// Set while the Wait coroutine is alive, which stops StartProcessing from starting a
        /// second loop.
        /// </summary>
        private bool _isRunning;

        /// <summary>
        /// Packages handed to a request and not yet answered; they are excluded from selection and
        /// counted against MaxPacketsInProcess.
        /// </summary>
        private readonly List<UMDEventPackage> _packagesInProgress =
            new List<UMDEventPackage>();

        #endregion


        public UMDEventPacketsSender(IUMDSendEventPacketRequestOptions options, UMDEventPackesListManager umdEventPackesListManager)
        {
            _options = options;
            _umdEventPackesListManager = umdEventPackesListManager;
            _umdEventPackesListManager.ElementsWereAdded += UMDEventPackesListManagerElementsWereAdded;
        }

        private static bool Online
        {
            get
            { return Application.internetReachability != NetworkReachability.NotReachable; }
        }

        /// <summary>
        /// Each pass waits first and sends only if online, so time offline just repeats the wait;
        /// the loop exits and clears _isRunning once the queue is empty, and the next ordinary Add
        /// restarts it.
        /// </summary>
        private IEnumerator Wait()
        {
            _isRunning = true;
            while (true)
            {
                if (_umdEventPackesListManager.Count > 0)
                {
                    yield return new WaitForSeconds(UMDConstant.PacketsSenderCheckInterval);

                    if (Online)
                    {
                        ProcessPackets();
                    }
                }
                else
                {
                    break;
                }
            }
            _isRunning = false;
        }

        private static bool PackageIsReadyToSend(IUMDEventPackageMD20 package)
        {
            // Backoff is 2^RepeatNum - 1 seconds after Sendtime, in Unix seconds: RepeatNum 0
            // needs more than 0 seconds and RepeatNum 3 more than 7, while a Sendtime of 0 counts
            // as long past.
            var elapsedTime = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds);
            var difference = elapsedTime - package.Sendtime;

            var minWaitingTime = (int)Math.Pow(2, package.RepeatNum) - 1;

            return difference > minWaitingTime;
        }

        private List<UMDEventPackage> GetEventPacketsReadyToSend()
        {
            var ret = new List<UMDEventPackage>();

            if (_umdEventPackesListManager == null || _umdEventPackesListManager.Count <= 0)
            {
                return ret;
            }

            // When the in-flight cap is already reached nothing is picked; otherwise selection
            // stops once in-flight plus chosen reaches it, e.g. with a cap of 5 and 3 in flight at
            // most 2 are picked.
            if (this._packagesInProgress.Count >= UMDConstant.MaxPacketsInProcess)
            {
                return ret;
            }

            foreach (var package in _umdEventPackesListManager)
            {
                if (!_packagesInProgress.Contains(package) && PackageIsReadyToSend(package))
                {
                    ret.Add(package);

                    if (_packagesInProgress.Count + ret.Count >= UMDConstant.MaxPacketsInProcess)
                    {
                        break;
                    }
                }
            }

            return ret;
        }

        private void SendPackages(List<UMDEventPackage> packagesToSend)
        {
            if (packagesToSend == null || packagesToSend.Count == 0)
            {
                return;
            }

            try
            {

                // Every package is marked in flight before any request runs, so a callback that
                // fires during RunAsync finds it there.
                var requests = new UMDSendEventPacketRequest[packagesToSend.Count];
                for (var i = 0; i < packagesToSend.Count; i++)
                {
                    var package = packagesToSend[i];
                    _packagesInProgress.Add(package);
                    var request = new UMDSendEventPacketRequest(_options, package);
                    request.OnCompleted += SingleRequestOnCompleted;
                    request.OnError += SingleRequesOnError;
                    requests[i] = request;
                }

                // At or above MinPacketsForBulkRequest, the same per-package requests, with their
                // handlers attached, are passed to one bulk request instead of being run singly.
                if (requests.Length >= UMDConstant.MinPacketsForBulkRequest)
                {
                    var bulkRequest = new UMDSendEventPacketBulkRequest(_options, requests);
                    bulkRequest.RunAsync();
                }
                else
                {
                    foreach (var request in requests)
                    {
                        request.RunAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                UMDLogger.LogError(UMDConstant.UMDTag, string.Format("UMDEventPacketsSender.SendPackages Exception: {0}", ex));
            }
        }

        private void DeleteFromQuerryIfWaitTimeOutExpired(UMDEventPackage package)
        {
            // Uses the same 2^RepeatNum - 1 formula as the ready check; once it exceeds
            // MaxPacketPauseTimeSec the package is given up, e.g. RepeatNum 6 gives 63, which
            // passes a 60-second limit.
            var minWaitingTime = (int)Math.Pow(2, package.RepeatNum) - 1;


            if (minWaitingTime > UMDConstant.MaxPacketPauseTimeSec && _umdEventPackesListManager != null)
            {
                if (_umdEventPackesListManager.Contains(package))
                {
                    _umdEventPackesListManager.Remove(package);
                }
            }
        }

        /// <summary>
        /// A failed package leaves the in-flight list but stays queued unless timed out, so a later
        /// pass retries it after its backoff; detaching the handlers keeps this request from
        /// invoking them again.
        /// </summary>
        private void SingleRequesOnError(object sender, EventArgs e)
        {
            lock (_packagesInProgress)
            {
                var request = sender as UMDSendEventPacketRequest;
                if (request != null)
                {
                    request.OnCompleted -= SingleRequestOnCompleted;
                    request.OnError -= SingleRequesOnError;
                    _packagesInProgress.Remove(request.EventPackage);

                    DeleteFromQuerryIfWaitTimeOutExpired(request.EventPackage);
                }
            }
        }

        private void SingleRequestOnCompleted(object sender, EventArgs e)
        {
            lock (_packagesInProgress)
            {
                var request = sender as UMDSendEventPacketRequest;
                if (request != null)
                {
                    // Success removes the package from the queue as well, which also rewrites the
                    // saved file.
                    request.OnCompleted -= SingleRequestOnCompleted;
                    request.OnError -= SingleRequesOnError;
                    if (_packagesInProgress.Contains(request.EventPackage))
                    {
                        _packagesInProgress.Remove(request.EventPackage);
                    }
                    if (_umdEventPackesListManager.Contains(request.EventPackage))
                    {
                        _umdEventPackesListManager.Remove(request.EventPackage);
                    }
                }
            }
        }

        private void ProcessPackets()
        {
            lock (_packagesInProgress)
            {
                // Selection and sending share the lock, so callbacks cannot change the in-flight
                // list between the two; C# locks are reentrant, so callbacks raised on this thread
                // inside SendPackages still proceed.
                var packagesToSend = GetEventPacketsReadyToSend();
                if (packagesToSend.Count > 0)
                {
                    SendPackages(packagesToSend);
                }
            }
        }

        public void StartProcessing()
        {
            if (!_isRunning)
            {
                _options.UnityHelper.StartCoroutine(Wait());
            }
        }

        private void UMDEventPackesListManagerElementsWereAdded(object sender, ElementsWereAddedEventArgs e)
        {
            // Closed or paused events are sent at once, bypassing the online check, the backoff
            // and the in-flight cap, and without starting the loop.
            if (e.EmmidiateSend)
            {
                lock (_packagesInProgress)
                {
                    List<UMDEventPackage> tosendlist = new List<UMDEventPackage>();
                    tosendlist.Add(e.Package);
                    SendPackages(tosendlist);

                }
            }
            else
            {
                StartProcessing();
            }
        }
    }
}
