using Boomlagoon.JSON;

namespace BubbleBirds5.Model.Game
{
    /// <summary>
    /// A cell of the board: X is the row (0 at the top), Y the column. Two points are equal when
    /// both numbers are, so points work as list and dictionary keys.
    /// </summary>
    public class GameBoardPoint
    {
        public GameBoardPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; private set; }
        public int Y { get; private set; }

        /// <summary>
        /// Reads a point written as {"X": row, "Y": column}.
        /// </summary>
        public static GameBoardPoint Parse(JSONObject obj)
        {
            return new GameBoardPoint((int) obj.GetNumber("X"), (int) obj.GetNumber("Y"));
        }

        public JSONObject ToJSON()
        {
            JSONObject obj = new JSONObject();
            obj.Add("X", X);
            obj.Add("Y", Y);
            return obj;
        }

        public override bool Equals(object obj)
        {
            GameBoardPoint other = obj as GameBoardPoint;
            return other != null && other.X == X && other.Y == Y;
        }

        public override int GetHashCode()
        {
            return (X * 397) ^ Y;
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", X, Y);
        }
    }
}
