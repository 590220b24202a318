/*
 * States of an item in a collection: close, open or locked.
 */
namespace BubbleBirds5.Collections.Logic.Game
{
	public enum CollectionItemState
	{
		close,
		open,
		locked
	}
}
