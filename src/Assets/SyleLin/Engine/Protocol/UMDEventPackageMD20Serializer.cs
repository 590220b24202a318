/*
 * Serializes an event package into a MessagePack array of ten elements for the backend: nine
 * fixed-width text fields followed by the event parameter map. A single shared instance is created
 * by InitInstance and must exist before Instance is read. UpdateParametersAndGetDataToSend
 * increments the repeat counter and stamps the send time before packing, while Pack writes the
 * package as it stands. GetArray formats the header fields and, when the package carries no
 * checksum, derives one from the packed parameter map with the same helper; a readable trace of
 * every field is built on each pack and logged only when the logging flag was set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Assets.SyleLin.Engine.DebugTools;
using Assets.SyleLin.Infrastructure;
using Assets.SyleLin.Infrastructure.Shared;
using Assets.SyleLin.Tools;
using MsgPack;
using MsgPack.Serialization;
using UnityEngine;

namespace Assets.SyleLin.Engine.Protocol
{
    /// <summary>
    /// This stuff will pack an event for sending. 
    /// </summary>
    public class UMDEventPackageMD20Serializer : IUMDEventPackageSerializer
    {
        /// <summary>
        /// Shared helper that writes the strings and the parameter dictionary; it is used both for
        /// the body and for the checksum pass, so both encode the map the same way.
        /// </summary>
        private readonly UMDSerializationHelper _umdSerializationHelper;
        private readonly bool _logEventPackagewhilePacking;
        
        #region Singleton
        private static UMDEventPackageMD20Serializer _instance;

        /// <summary>
        /// Protected, so instances come only through InitInstance or a subclass.
        /// </summary>
        protected UMDEventPackageMD20Serializer(bool logEventPackagewhilePacking)
        {
            _logEventPackagewhilePacking = logEventPackagewhilePacking;
            var context = new SerializationContext();
            _umdSerializationHelper = new UMDSerializationHelper(context, true);
        }

        /// <summary>
        /// Сериализатор.
        /// </summary>
        public static IUMDEventPackageSerializer Instance
        {
            get
            {
                if (_instance == null)
                {
                    throw new UnityException(UMDErrorMessages.ErrorInitInstanceNotCalled);
                }

                return _instance;
            }
        }

        /// <summary>
        /// Creates the instance on the first call only; later calls return the existing one and
        /// ignore their logging argument.
        /// </summary>
        public static IUMDEventPackageSerializer InitInstance(bool logEventPackagewhilePacking)
        {
            return _instance ?? (_instance = new UMDEventPackageMD20Serializer(logEventPackagewhilePacking));
        }
        #endregion
        #region IUMDEventPackageSerializer Members

        /// <summary>
        /// Each send, including a resend of the same package, increments RepeatNum and sets
        /// Sendtime to whole seconds since the Unix epoch before packing. Objects that are not
        /// IUMDEventPackageMD20 leave the stream untouched.
        /// </summary>
        public void UpdateParametersAndGetDataToSend(Stream stream, object eventPackage)
        {
            var package = eventPackage as IUMDEventPackageMD20;
            if (package != null)
            {
                package.RepeatNum++;
                package.Sendtime = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                Pack(stream, package);
            }            
        }

        /// <summary>
        /// Packs without changing RepeatNum or Sendtime; objects of another type write nothing.
        /// </summary>
        public void Pack(Stream stream, object eventPackage)
        {
            var package = eventPackage as IUMDEventPackageMD20;
            if (package != null)
            {
                Pack(stream, package);
            }
        }

        public void Pack(Stream stream, IUMDEventPackageMD20 eventPackage)
        {
            // The header count must match what follows: nine strings from GetArray plus the
            // parameter map make ten.
            var packer = Packer.Create(stream);
            
            //Array = 10 items
            packer.PackArrayHeader(10);

            var sbLog = new StringBuilder();
            
            if (eventPackage.EventParams.ContainsKey("event_type"))
            {
                sbLog.AppendFormat("Event {0}\r\n", eventPackage.EventParams["event_type"]);
            }
            else
            {
                sbLog.Append("Event \r\n");
            }

            object[] packageArray = GetArray(eventPackage, sbLog);

            // Elements 0 to 8 are written in index order; the map is written separately below as
            // the tenth element.
            _umdSerializationHelper.StringSerializer.PackTo(packer, (string)packageArray[0]);
            _umdSerializationHelper.StringSerializer.PackTo(packer, (string)packageArray[1]);
            _umdSerializationHelper.StringSerializer.PackTo(packer, (string)packageArray[2]);
            _umdSerializationHelper.StringSerializer.PackTo(packer, (string)packageArray[3]);
            _umdSerializationHelper.StringSerializer.PackTo(packer, (string)packageArray[4]);
            _umdSerializationHelper.StringSerializer.PackTo(packer, (string)packageArray[5]);
            _umdSerializationHelper.StringSerializer.PackTo(packer, (string)packageArray[6]);
            _umdSerializationHelper.StringSerializer.PackTo(packer, (string)packageArray[7]);
            _umdSerializationHelper.StringSerializer.PackTo(packer, (string)packageArray[8]);
            
            // Written with the live log builder, so the parameter entries appear in the trace.
            _umdSerializationHelper.PackDictionary(packer, eventPackage.EventParams, sbLog);

            // The trace is built on every call but printed only when enabled at InitInstance.
            if (_logEventPackagewhilePacking == true)
            {
                UMDLogger.Log(sbLog.ToString());
            }
        }

        /// <summary>
        /// Builds the field values in wire order and appends each to the trace. Ids and hashes
        /// become eight lowercase hex digits, e.g. 255 gives "000000ff"; RepeatNum becomes eight
        /// decimal digits, e.g. 3 gives "00000003".
        /// </summary>
        private object[] GetArray(IUMDEventPackageMD20 eventPackage, StringBuilder sbLog)
        {
            var result = new object[10];

            // Fixed width of 12: shorter values get leading spaces ("abc" becomes nine spaces then
            // "abc"), longer ones keep their first 12 characters.
            var appId = eventPackage.AppId.PadLeft(12).Substring(0, 12);
            result[0] = appId;
            sbLog.AppendFormat("[0]AppId -> {0}\r\n", appId);
            
            var platform = eventPackage.Platform.PadLeft(12).Substring(0, 12);
            result[1] = platform;
            sbLog.AppendFormat("[1]Platform -> {0}\r\n", platform);
            
            // An explicit checksum on the package wins; otherwise it is derived from the
            // parameters, passing null so the checksum pass adds nothing to the trace.
            uint checksum = eventPackage.Checksum ?? GetCheckSum(eventPackage.EventParams, null);
            result[2] = checksum.ToString("X8").ToLower();
            
            sbLog.AppendFormat("[2]Checksum -> {0}\r\n", result[2]);

            result[3] = eventPackage.EventId.ToString("X8").ToLower();
            sbLog.AppendFormat("[3]EventId -> {0}\r\n", result[3]);

            result[4] = eventPackage.RepeatNum.ToString(CultureInfo.InvariantCulture).PadLeft(8, '0');
            sbLog.AppendFormat("[4]RepeatNum -> {0}\r\n", result[4]);
            
            result[5] = eventPackage.SessionId.ToString("X8").ToLower();
            sbLog.AppendFormat("[5]SessionId -> {0}\r\n", result[5]);

            result[6] = eventPackage.UserHash.ToString("X8").ToLower();
            sbLog.AppendFormat("[6]UserHash -> {0}\r\n", result[6]);

            result[7] = eventPackage.DeviceHash.ToString("X8").ToLower();
            sbLog.AppendFormat("[7]DeviceHash -> {0}\r\n", result[7]);

            result[8] = eventPackage.Sendtime.ToString("X8").ToLower();
            sbLog.AppendFormat("[8]Sendtime -> {0}\r\n", result[8]);
            
            result[9] = eventPackage.EventParams;
            sbLog.AppendFormat("[9]EventParams :\r\n");

            return result;
        }

        /// <summary>
        /// Считает контрольную сумму для хэша Event Params
        /// </summary>
        /// <param name="sbLog">может быть null</param>
        private uint GetCheckSum(Dictionary<object, object> eventParams, StringBuilder sbLog)
        {
            // Packs the map into a private buffer and hands those bytes to UMDTools.CalcCRC, so
            // the value depends on the exact encoding the shared helper produces.
            using (var memStream = new MemoryStream())
            {
                var packer = Packer.Create(memStream);
                _umdSerializationHelper.PackDictionary(packer, eventParams, sbLog);

                return UMDTools.CalcCRC(memStream.ToArray());
            }
        }
        #endregion
    }
}
