/*
 * Pre-renders lowercase letters and digits into up to three dynamic fonts at fixed pixel sizes
 * when the object awakes, so those glyphs are already in each font texture before labels draw
 * them.
 */
using UnityEngine;

namespace BubbleBirds5.View.Helpers
{
    public class DynamicFontHelper : MonoBehaviour
    {

        public Font DynamicFont;

        public Font DynamicFont2;

        public Font RoundsBlack;

        /// <summary>
        /// Each font is optional and is skipped when unassigned. Only these characters and sizes
        /// are warmed: 110 for the second font, 80, 60, 50 and 40 for the first, and 70, 60, 50, 40
        /// and 30 for RoundsBlack. Uppercase letters, other characters and other sizes are still
        /// rasterized on first use.
        /// </summary>
        private void Awake()
        {
            if (DynamicFont2 != null)
            {
                DynamicFont2.RequestCharactersInTexture("abcdefghijklmnopqrstuvwxyz0123456789", 110);
            }
            if (DynamicFont != null)
            {
                DynamicFont.RequestCharactersInTexture("abcdefghijklmnopqrstuvwxyz0123456789", 80);
                DynamicFont.RequestCharactersInTexture("abcdefghijklmnopqrstuvwxyz0123456789", 60);
                DynamicFont.RequestCharactersInTexture("abcdefghijklmnopqrstuvwxyz0123456789", 50);
                DynamicFont.RequestCharactersInTexture("abcdefghijklmnopqrstuvwxyz0123456789", 40);
            }

            if (RoundsBlack != null)
            {
                RoundsBlack.RequestCharactersInTexture("abcdefghijklmnopqrstuvwxyz0123456789", 70);
                RoundsBlack.RequestCharactersInTexture("abcdefghijklmnopqrstuvwxyz0123456789", 60);
                RoundsBlack.RequestCharactersInTexture("abcdefghijklmnopqrstuvwxyz0123456789", 30);
                RoundsBlack.RequestCharactersInTexture("abcdefghijklmnopqrstuvwxyz0123456789", 50);
                RoundsBlack.RequestCharactersInTexture("abcdefghijklmnopqrstuvwxyz0123456789", 40);
            }
        }
    }
}
