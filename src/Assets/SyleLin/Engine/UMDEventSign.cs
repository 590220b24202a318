/*
 * Builds an event signature by concatenating app, device and event fields with no separators,
 * appending the UMDCrypt secret, and passing the whole text to UMDCrypt.CryptMd5.
 */
using Assets.SyleLin.Engine.Interfaces;
using Assets.SyleLin.Infrastructure;
using System.Text;

namespace Assets.SyleLin.Engine
{
    public static class UMDEventSign
    {
        public static string Sign(IUMDOptions options, IUMDEvent eventt)
        {
            StringBuilder builder = new StringBuilder();

            builder.Append(options.AppId);
            builder.Append(options.PlatformId);
            builder.Append(options.AppVersion);
            builder.Append(options.AppsFlyerId);
            builder.Append(options.DeviceId);
            builder.Append(eventt.EventId);
            builder.Append(eventt.EventType);
            // SessionId and Parameters are not part of the signed text, and null fields append
            // nothing.
            builder.Append(eventt.EventTime);

            string secret = UMDCrypt.GetSecret();

            builder.Append(secret);

            return UMDCrypt.CryptMd5(builder.ToString());
        }
    }
}
