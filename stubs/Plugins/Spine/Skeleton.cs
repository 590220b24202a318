// Stand-in for Spine's Skeleton: its data, skin, colour and flip; nothing is posed or drawn.
using System;

namespace Spine
{
    public class Skeleton
    {
        internal SkeletonData data;
        internal string skinName;
        internal float r = 1, g = 1, b = 1, a = 1;

        public Skeleton(SkeletonData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data", "data cannot be null.");
            }

            this.data = data;
        }

        public SkeletonData Data
        {
            get { return data; }
        }

        public float A
        {
            get { return a; }
            set { a = value; }
        }

        public bool FlipX { get; set; }

        /// <summary>
        /// Throws for a skin the data does not have, as Spine does; data listing no skins takes any name.
        /// </summary>
        public void SetSkin(string skinName)
        {
            if (data.skinNames.Count > 0 && !data.skinNames.Contains(skinName))
            {
                throw new ArgumentException("Skin not found: " + skinName, "skinName");
            }

            this.skinName = skinName;
        }
    }
}
