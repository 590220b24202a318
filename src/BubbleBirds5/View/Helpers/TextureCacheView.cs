/*
 * Loads the location images from the documents folder into a scrolled row of UIWebTextures. Only
 * the textures overlapping the scroll view, plus _cacheCount neighbours on each side, stay loaded,
 * and the rest are cleared. Awake assigns file URLs and primes index 0. Each scrollbar change then
 * recomputes the overlap in CheckRect and passes the visible indices to ChangeVisibleTextures.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using CalveVel.Application;
using CalveVel.Helpers.UI;

namespace BubbleBirds5.View.Helpers
{
    public class TextureCacheView : MonoBehaviour
    {
        [SerializeField] private UIWebTexture[] _textures;
        [SerializeField] private UIScrollView _scrollView;
        [SerializeField] private UIScrollBar _scrollBar;
        /// <summary>
        /// Number of extra indices kept loaded before and after the visible range.
        /// </summary>
        [SerializeField] private int _cacheCount = 1;

        /// <summary>
        /// Index to loaded texture. An entry appears only once the load callback fires and is
        /// removed when the texture is cleared.
        /// </summary>
        private Dictionary<int, Texture> _loadedTextures;

        private void Awake()
        {
            _loadedTextures = new Dictionary<int, Texture>();
            _scrollBar.onChange.Add(new EventDelegate(ScrollOnChange));
            for (int i = 0; i < _textures.Length; i++)
            {
                string path;
                // File names are 1-based, so texture 0 maps to "location 1_xHD.jpg".
                path = Path.Combine(ApplicationInfo.PathForDocumentsFile(), string.Format("location {0}_{1}.jpg", i + 1, "xHD"));
                string url = "file:///" + path;
                _textures[i].URL = url;
            }
            // new int[1] holds just 0, so the first texture and its following neighbours load at
            // start.
            ChangeVisibleTextures(new int[1], _textures.Length);
        }

        private void ScrollOnChange()
        {
            CheckRect();
        }

        /// <summary>
        /// Example: visible {2,3}, _cacheCount 1, maxTextures 6 gives min 2 and max 3, adds 1 and
        /// 4, and loads {1,2,3,4}. A null or empty list returns early, leaving the current textures
        /// as they are.
        /// </summary>
        private void ChangeVisibleTextures(int[] textures, int maxTextures)
        {
            if (textures == null || textures.Length == 0)
            {
                return;
            }
            List<int> activeTextures = new List<int>();

            int min = textures[0];
            int max = textures[0];
            for (int i = 0; i < textures.Length; i++)
            {
                if (!activeTextures.Contains(textures[i]))
                {
                    activeTextures.Add(textures[i]);
                }
                if (textures[i] < min)
                {
                    min = textures[i];
                }
                if (textures[i] > max)
                {
                    max = textures[i];
                }
            }

            // Neighbours are added only inside 0..maxTextures-1. They lie outside min..max, so
            // they never duplicate a visible index.
            for (int i = 0; i < _cacheCount; i++)
            {
                if (min - (i + 1) >= 0)
                {
                    activeTextures.Add(min - (i + 1));
                }
                if (max + (i + 1) <= maxTextures - 1)
                {
                    activeTextures.Add(max + (i + 1));
                }
            }
            // Ascending order, so loads are requested from the lowest index up.
            activeTextures.Sort(IntCompare);


            List<int> deactiveTextures = new List<int>();
            foreach (var tex in _loadedTextures.Keys)
            {
                if (!activeTextures.Contains(tex))
                {
                    deactiveTextures.Add(tex);
                }
            }

            for (int i = 0; i < activeTextures.Count; i++)
            {
                // Skips indices whose texture has already arrived.
                if (_loadedTextures.ContainsKey(activeTextures[i]) && _loadedTextures[activeTextures[i]] != null)
                {
                    continue;
                }
                if (activeTextures[i] < _textures.Length)
                {
                    _textures[activeTextures[i]].LoadImage(
                        ApplicationInfo.NormalizeURL(_textures[activeTextures[i]].URL), false,
                        TextureLoadedCallback, activeTextures[i]);
                }
            }

            // Out-of-range indices are skipped; the others are cleared and forgotten, so they
            // reload when they come back into view.
            for (int i = 0; i < deactiveTextures.Count; i++)
            {
                if (deactiveTextures[i] < 0 || deactiveTextures[i] > _textures.Length - 1)
                {
                    continue;
                }
                _textures[deactiveTextures[i]].Clear();
                _loadedTextures.Remove(deactiveTextures[i]);
            }
        }

        private int IntCompare(int i, int i1)
        {
            return i - i1;
        }

        /// <summary>
        /// The object argument is the index passed to LoadImage; the texture is recorded only on
        /// its first arrival.
        /// </summary>
        private void TextureLoadedCallback(bool b, object o)
        {
            int index = (int)o;
            if (!_loadedTextures.ContainsKey(index))
            {
                _loadedTextures.Add(index, _textures[index].Texture.mainTexture);
            }
        }

        /// <summary>
        /// Compares world-space bounding rectangles. Overlaps with allowInverse true also accepts
        /// rectangles with negative size.
        /// </summary>
        private void CheckRect()
        {
            List<int> activeTextures = new List<int>();
            Rect scrollViewRect = CreateRect(_scrollView.panel.worldCorners);
            for (int i = 0; i < _textures.Length; i++)
            {
                Rect textureRect = CreateRect(_textures[i].Texture.worldCorners);
                if (scrollViewRect.Overlaps(textureRect, true))
                {
                    activeTextures.Add(i);
                }
            }
            ChangeVisibleTextures(activeTextures.ToArray(), _textures.Length);
        }

        /// <summary>
        /// Axis-aligned bounds of the four corners, ignoring z. Example: x values 1, 3, 3, 1 give
        /// xmin 1 and width 2.
        /// </summary>
        private Rect CreateRect(Vector3[] corners)
        {
            var xdata = new[] {corners[0].x, corners[1].x, corners[2].x, corners[3].x};
            var xmin = Mathf.Min(xdata);
            var xmax = Mathf.Max(xdata);

            var ydata = new[] {corners[0].y, corners[1].y, corners[2].y, corners[3].y};
            var ymin = Mathf.Min(ydata);
            var ymax = Mathf.Max(ydata);

            return new Rect(xmin, ymin, xmax - xmin, ymax - ymin);
        }
    }
}
