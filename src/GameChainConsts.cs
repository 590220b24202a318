public class GameChainConsts
{
	/// <summary>
	/// Values match ElementState and are used as chain indices. MockMatched takes the next free
	/// index, 8.
	/// </summary>
	public enum ChainType
	{
		Default,
		Updated,
		Dropped,
		Destroyed,
		Blownup,
		Matched,
		PreModify,
		PostModify
	}

	public enum SecondaryChainType
	{
		MockMatched = 8
	}

	/// <summary>
	/// Per-step delay for each chain type, indexed by ChainType.
	/// </summary>
	public static readonly float[] AnimationPeriod = new float[8]
	{
		0f,
		0.035f,
		0.01f,
		0.035f,
		0.035f,
		0.035f,
		0.035f,
		0.035f
	};

	/// <summary>
	/// Chain types are grouped into the stages they are processed in, one stage after another.
	/// </summary>
	public static readonly int[][] ChainProcessOrder = new int[3][]
	{
		new int[1]
		{
			6
		},
		new int[3]
		{
			5,
			4,
			3
		},
		new int[3]
		{
			7,
			2,
			1
		}
	};
}
