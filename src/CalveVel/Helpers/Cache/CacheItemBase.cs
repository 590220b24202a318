/*
 * Base cache entry with a settable timestamp, URL and target; it reports size 0 and disposes
 * nothing unless a subclass overrides.
 */
using UnityEngine;

namespace CalveVel.Helpers.Cache
{
    public class CacheItemBase : ICacheItem
    {
        public virtual long TimeStamp { get; set; }

        public virtual string URL { get; set; }

        public virtual Object Target { get; set; }

        public virtual float Size
        {
            get { return 0; }
        }

        public virtual void Dispose()
        {
        }
    }
}
