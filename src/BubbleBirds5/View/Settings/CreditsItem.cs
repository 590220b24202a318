/*
 * A single credits line: setting Name updates its label, and setting Index scales the icon's local
 * position by that index.
 */
using UnityEngine;

namespace BubbleBirds5.View.Settings
{
	public class CreditsItem : MonoBehaviour
	{
		[SerializeField]
		private UILabel _itemLabel;
		[SerializeField]
		private UISprite _iconSprite;

		private string _name;
		private int _index;

		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
				_itemLabel.text = _name;
			}
		}

		public int Index
		{
			get
			{
				return _index;
			}
			set
			{
				_index = value;
				// This multiplies the current position, so -1 mirrors the icon and a second -1
				// puts it back.
				_iconSprite.cachedTransform.localPosition *= _index;
			}
		}
	}
}
