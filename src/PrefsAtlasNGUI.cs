/*
 * An editor tool that copies sprite rectangles, borders and padding from NGUI atlases into
 * serialized per-sprite settings and writes them back with hand-set offsets added. FillSettings
 * copies each sprite's current values into the settings, creating entries by sprite name.
 * ApplySettings writes base plus offset into the atlas and marks it changed. workType decides
 * which value groups both passes touch, and atlases whose canChanged is false are skipped by both.
 * PrintAllChangedSprites lists the entries with nonzero rect offsets.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefsAtlasNGUI : MonoBehaviour
{
    /// <summary>
    /// Base fields mirror the atlas, and each offset field is added to its base when applied, so a
    /// sprite ends up at base + offset.
    /// </summary>
    [System.Serializable]
	public class SettingsImg
    {
		public string nameImg;

		[Header("Dimensions")]
		public int X;
		public int Y;
		public int width;
		public int height;

		public int offsetX;
		public int offsetY;
		public int offsetWidth;
		public int offsetHeight;

		[Header("Border")]
		public int borderLeft;
		public int borderRight;
		public int borderBottom;
		public int borderTop;

		public int offsetBorderLeft;
		public int offsetBorderRight;
		public int offsetBorderBottom;
		public int offsetBorderTop;

		[Header("Padding")]
		public int paddingLeft;
		public int paddingRight;
		public int paddingBottom;
		public int paddingTop;

	    public int offsetPaddingLeft;
	    public int offsetPaddingRight;
	    public int offsetPaddingBottom;
	    public int offsetPaddingTop;

		public void SetSize(int sWidth, int sHeight)
        {
			width = sWidth;
			height = sHeight;
        }

		public void SetPosition(int nX, int nY)
        {
			X = nX;
			Y = nY;
        }

		public void SetBorder(int left, int right, int bottom, int top)
        {
			borderLeft = left;
			borderRight = right;
			borderBottom = bottom;
			borderTop = top;
		}

		public void SetPadding(int left, int right, int bottom, int top)
        {
			paddingLeft = left;
			paddingRight = right;
			paddingBottom = bottom;
			paddingTop = top;
		}

		/// <summary>
		/// Compares against base plus offset, which is what ApplySettings writes; with width 100
		/// and offsetWidth 4, an atlas width of 104 counts as unchanged, so re-filling after an
		/// apply keeps the base at 100.
		/// </summary>
		public bool IsChangeSize(int nWidth, int nHeight)
        {
            if (nWidth == width + offsetWidth && nHeight == height + offsetHeight)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same check for position: X 10 with offsetX 2 and an atlas x of 12 counts as unchanged.
        /// </summary>
        public bool IsChangePosition(int nX, int nY)
        {
            if (nX == X + offsetX && nY == Y + offsetY)
            {
                return false;
            }
            return true;
        }
	}

	[System.Serializable]
	public class AtlasSettings
    {
		public UIAtlas atlas;
		public bool canChanged = true;
		public List<SettingsImg> settings = new List<SettingsImg>();
	}

	public enum TypeRefill
	{
		none,
		all,
		onlyRect,
		onlyPadding
	}

	/// <summary>
	/// With none, neither pass changes sprite values, but ApplySettings still marks each enabled
	/// atlas changed and FillSettings still adds missing entries.
	/// </summary>
	public TypeRefill workType = TypeRefill.onlyRect;
	public List<AtlasSettings> settingsAtalases = new List<AtlasSettings>();

	[ContextMenu("ApplySettings")]
	public void ApplySettings()
    {
		foreach(AtlasSettings atlasSettings in settingsAtalases)
        {
			if(atlasSettings.canChanged == true)
            {
				foreach (SettingsImg settingsImg in atlasSettings.settings)
				{
					ApplyChangeImg(atlasSettings.atlas, settingsImg);
				}

				atlasSettings.atlas.MarkAsChanged();
			}
		}
	}

	[ContextMenu("Fill prefs")]
	public void FillSettings()
    {
		foreach (AtlasSettings atlasSettings in settingsAtalases)
		{
			if (atlasSettings.canChanged == true)
			{
				foreach (UISpriteData sprite in atlasSettings.atlas.spriteList)
				{
					AddSettings(atlasSettings, sprite);
				}
			}
		}
	}

	[ContextMenu("Print All Changed Sprites")]
	public void PrintAllChangedSprites()
	{
		string s = string.Empty;
		foreach (AtlasSettings atlasSettings in settingsAtalases)
		{
			foreach (SettingsImg data in atlasSettings.settings)
			{
				if (data.offsetX != 0 || data.offsetY != 0 || data.offsetHeight != 0 || data.offsetWidth != 0)
				{
					s += string.Format("\n{0} - {1}", atlasSettings.atlas.name, data.nameImg);
				}
			}
		}
		
		// With no offsets set, this logs an empty message.
		Debug.LogError(s);
	}

	private void ApplyChangeImg(UIAtlas atlas, SettingsImg settings)
    {
		UISpriteData sprite = atlas.GetSprite(settings.nameImg);
		if(sprite != null)
        {
			if(workType == TypeRefill.all || workType == TypeRefill.onlyRect)
            {
				// X and Y get their offsets too, so an offset moves the sprite inside the atlas
				// texture as well as resizing it.
				sprite.SetRect(settings.X + settings.offsetX, settings.Y + settings.offsetY, settings.width + settings.offsetWidth, settings.height + settings.offsetHeight);
			}

			if(workType == TypeRefill.all)
            {
				// Arguments go in left, bottom, right, top order, which differs from the fields'
				// declaration order.
				sprite.SetBorder(settings.borderLeft + settings.offsetBorderLeft, settings.borderBottom + settings.offsetBorderBottom, settings.borderRight + settings.offsetBorderRight, settings.borderTop + settings.offsetBorderTop);
			}

			if (workType == TypeRefill.all || workType == TypeRefill.onlyPadding)
            {
				sprite.SetPadding(settings.paddingLeft + settings.offsetPaddingLeft, settings.paddingBottom + settings.offsetPaddingBottom, settings.paddingRight + settings.offsetPaddingRight, settings.paddingTop + settings.offsetPaddingTop);
			}
        }
        else
        {
			// A name missing from the atlas is only logged; the remaining entries are still
			// applied.
			Debug.LogError("Error img: " + atlas.name + " - " + settings.nameImg);
        }
    }

	private void AddSettings(AtlasSettings curSetting, UISpriteData dataImg)
    {
		// Entries are matched by sprite name, and the first match wins.
		var settings = curSetting.settings.Find(val => val.nameImg == dataImg.name);
		if(settings == null)
        {
			settings = new SettingsImg();
			settings.nameImg = dataImg.name;
			curSetting.settings.Add(settings);
        }

		if(settings != null)
        {
			if (workType == TypeRefill.all || workType == TypeRefill.onlyRect)
			{
				if (settings.IsChangeSize(dataImg.width, dataImg.height))
				{
					settings.SetSize(dataImg.width, dataImg.height);
				}

				if (settings.IsChangePosition(dataImg.x, dataImg.y))
				{
					settings.SetPosition(dataImg.x, dataImg.y);
				}
			}

			if (workType == TypeRefill.all)
			{
				settings.SetBorder(dataImg.borderLeft, dataImg.borderRight, dataImg.borderBottom, dataImg.borderTop);
			}

			if (workType == TypeRefill.all || workType == TypeRefill.onlyPadding)
			{
				settings.SetPadding(dataImg.paddingLeft, dataImg.paddingRight, dataImg.paddingBottom, dataImg.paddingTop);
			}
		}
    }
}
