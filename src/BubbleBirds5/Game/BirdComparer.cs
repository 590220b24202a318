using System.Collections.Generic;
using BubbleBirds5.Model.Game;

namespace BubbleBirds5.Game
{
	/// <summary>
	/// This class provides comparer for <see cref="GameBoardPoint"/>.
	/// </summary>
	internal class BirdComparer : IEqualityComparer<GameBoardPoint>
	{
		/// <summary>
		/// Compare two points on equal.
		/// </summary>
		/// <param name="firstBirdPoint">First point.</param>
		/// <param name="secondBirdPoint">Second point.</param>
		/// <returns><see langword="true"/> if points equal, <see langword="False"/> otherwise.</returns>
		public bool Equals(GameBoardPoint firstBirdPoint, GameBoardPoint secondBirdPoint)
		{
			// Defers to the point's own equality and hash, so the two always stay consistent.
			return firstBirdPoint.Equals(secondBirdPoint);
		}

		/// <summary>
		/// Return hash code for point.
		/// </summary>
		/// <param name="birdPoint">Point to get hash code.</param>
		/// <returns>Point hash code.</returns>
		public int GetHashCode(GameBoardPoint birdPoint)
		{
			return birdPoint.GetHashCode();
		}
	}
}
