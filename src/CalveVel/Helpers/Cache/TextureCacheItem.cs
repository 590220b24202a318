/*
 * Cache entry that wraps one texture and estimates its memory at 3 bytes per pixel, in megabytes;
 * e.g. 1024x1024 gives 3.0 and 512x512 gives 0.75.
 */
using UnityEngine;

namespace CalveVel.Helpers.Cache
{
    public class TextureCacheItem : CacheItemBase
    {
        public TextureCacheItem(string url, Texture texture)
        {
            URL     = url;
            Texture = texture;
        }

        public Texture Texture { get; set; }

        public override Object Target
        {
            get
            {
                return Texture;
            }
        }

        public override float Size
        {
            get
            {
                if (Texture == null)
                    return base.Size;
                return (Texture.width * Texture.height * 3) / (1024f * 1024f);
            }
        }

        /// <summary>
        /// Drops the reference only; the texture itself is not destroyed here.
        /// </summary>
        public override void Dispose()
        {
            Texture = null;            
            base.Dispose();
        }
    }
}
