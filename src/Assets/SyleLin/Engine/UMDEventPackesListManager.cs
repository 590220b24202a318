/*
 * Keeps the queue of pending event packages and mirrors it to an encrypted file. The constructor
 * registers a MessagePack serializer and loads any saved list. Add, Clear and any Remove that
 * finds its package rewrite the whole file through the client IO object. Add also drops the oldest
 * entries beyond the size limit and raises ElementsWereAdded, flagging app closed or paused events
 * for immediate sending. Enumeration and Contains expose the live list to the sender.
 */
using Assets.SyleLin.Const;
using Assets.SyleLin.Engine;
using Assets.SyleLin.Engine.Const;
using Assets.SyleLin.Engine.DebugTools;
using Assets.SyleLin.Engine.Interfaces;
using Assets.SyleLin.Infrastructure;
using MsgPack.Serialization;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Assets.SyleLin.Engine
{
    public class UMDEventPackesListManager : IEnumerable<UMDEventPackage>
    {
        #region Members

        /// <summary>
        /// Infrastructure option object
        /// </summary>
        private readonly IUMDEventPackesQueryManagerOptions _options;

        /// <summary>
        /// Event packages cached queue
        /// </summary>
        List<UMDEventPackage> UMDEventPackageList { get; set; }

        /// <summary>
        /// Static, so every instance shares it, and each constructor replaces the one that earlier
        /// instances use.
        /// </summary>
        private static MessagePackSerializer<List<UMDEventPackage>> _serializer;

        #endregion


        public UMDEventPackesListManager(IUMDEventPackesQueryManagerOptions options)
        {
            _options = options;
            var context = new SerializationContext();
            // Registering the list serializer in its own context lets Pack and Unpack handle the
            // package list; it must be set before Load runs.
            _serializer = new DynamicListUMDEventPackageSerializer(context);
            context.Serializers.Register(_serializer);
            Load();
        }

        /// <summary>
        /// Raised after every Add, once the list has been saved, so handlers see the new package
        /// already persisted and counted.
        /// </summary>
        public event EventHandler<ElementsWereAddedEventArgs> ElementsWereAdded;

        private void OnElementsWereAdded(bool emmidiate, UMDEventPackage package)
        {
            if( ElementsWereAdded != null)
            {
                ElementsWereAdded(this, new ElementsWereAddedEventArgs() {EmmidiateSend=emmidiate, Package = package });
            }
        }

        #region Public API

        public void Add(UMDEventPackage package)
        {
            // Evicts from the front, oldest first, until there is room; with a limit of 100 and
            // 100 stored, index 0 is dropped and the count is back to 100 after the append.
            while (UMDEventPackageList.Count >= UMDConstant.MaxPacketsInQuerry)
            {
                UMDEventPackageList.Remove(UMDEventPackageList[0]);
            }

            UMDEventPackageList.Add(package);
            QueryChanged();
            bool sendParametersum = false;
            // A null package is still queued; only a package whose parameters carry an event type
            // can be flagged for immediate sending.
            if (package != null && package.EventParams != null && package.EventParams.ContainsKey(UMDDefaultEventParamNames.EventType))
            {
                // The stored value's text is compared with the invariant-culture text of each
                // constant, so the parameter may hold any type whose ToString gives the same text.
                if ((package.EventParams[UMDDefaultEventParamNames.EventType].ToString() == UMDDefaultEventTypes.AppClosedEvent.ToString(CultureInfo.InvariantCulture)) ||
                    (package.EventParams[UMDDefaultEventParamNames.EventType].ToString() == UMDDefaultEventTypes.AppPausedEvent.ToString(CultureInfo.InvariantCulture)))
                {
                    sendParametersum = true;
                }
            }
            OnElementsWereAdded(sendParametersum, package);
        }
        

        public void Remove(UMDEventPackage package)
        {
            // Returns before saving when the package is absent, so an unknown package causes no
            // file write.
            if (!UMDEventPackageList.Contains(package))
            {
                return;
            }

            UMDEventPackageList.Remove(package);
            QueryChanged();
        }

        public void Clear()
        {
            UMDEventPackageList.Clear();
            QueryChanged();
        }

        public int Count
        {
            get { return UMDEventPackageList.Count; }
        }

        #endregion


        private void QueryChanged()
        {
            Save();
        }

        private void Save()
        {
            // Without a client IO object nothing is persisted and the queue lives only in memory.
            if (_options.ClientIO == null)
            {
                return;
            }

            var fullPath = string.Format(UMDConstant.PacketsFnTemplate, _options.IOPath);

            try
            {
                // The whole list is serialized on every change and then passed through
                // UMDCrypt.Crypt; Load applies the same call to turn the file back into serializer
                // input.
                using (var memoryStream = new MemoryStream())
                {
                    _serializer.Pack(memoryStream, UMDEventPackageList);

                    var dataToCrypt = memoryStream.ToArray();
                    var cryptedData = UMDCrypt.Crypt(dataToCrypt);

                    _options.ClientIO.WriteAllBytes(fullPath, cryptedData);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than thrown, so a failed write leaves the in-memory
                // queue unchanged and the caller carries on.
                UMDLogger.LogError(UMDConstant.UMDTag, string.Format("Failed to save packets history \"{1}\" with error: {0}", ex, fullPath));
            }
        }

        private void Load()
        {
            string fullPath = null;

            try
            {
                // This return still runs the finally block, which supplies an empty list.
                if (_options.ClientIO == null)
                {
                    return;
                }
                fullPath = string.Format(UMDConstant.PacketsFnTemplate, _options.IOPath);


                if (_options.ClientIO.FileExists(fullPath))
                {
                    var loadedData = _options.ClientIO.ReadAllBytes(fullPath);
                    var dataToDecrypt = UMDCrypt.Crypt(loadedData);

                    using (var memoryStream = new MemoryStream(dataToDecrypt))
                    {
                        UMDEventPackageList = _serializer.Unpack(memoryStream);
                    }
                }
            }
            catch (Exception ex)
            {
                UMDLogger.LogError(UMDConstant.UMDTag, string.Format("Failed to load packets history from \"{1}\" with error: {0}", ex, fullPath));
            }
            finally
            {
                // Covers a missing IO object, a missing file, a read or unpack failure, and a file
                // that unpacks to null, leaving a non-null list after Load.
                UMDEventPackageList = UMDEventPackageList ?? new List<UMDEventPackage>();
            }
        }

        #region IEnumerable

        /// <summary>
        /// IEnumerable
        /// </summary>
        public IEnumerator<UMDEventPackage> GetEnumerator()
        {
            // Hands out the live list's enumerator, so the list must not change while a caller
            // iterates, or List<T> throws InvalidOperationException.
            return UMDEventPackageList.GetEnumerator();
        }

        /// <summary>
        /// IEnumerable
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Проверяет, содержит ли очередь UMDEventPackage package
        /// </summary>
        public bool Contains(UMDEventPackage package)
        {
            return UMDEventPackageList.Contains(package);
        }

        #endregion
    }

    /// <summary>
    /// Add sets EmmidiateSend true only for app closed and app paused events; Package is the one
    /// just added.
    /// </summary>
    public class ElementsWereAddedEventArgs: EventArgs
    {
        public bool EmmidiateSend { get; set; }
        public UMDEventPackage Package { get; set; }
    }


}
