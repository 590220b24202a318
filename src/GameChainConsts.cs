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
		PostModify,
		// Other names the board manager uses for the same chains; the third is the mock-match
		// chain (SecondaryChainType.MockMatched).
		ModifyCloudType1 = PreModify,
		ModifyCloudType2 = PostModify,
		ModifyCloudType3 = 8
	}

	/// <summary>
	/// Chain ids under the names the chain controller and processor use. The controller builds
	/// them in the order line, bomb, snowflake, snowball, circle, final, the order GameChainBuilder
	/// needs (match, blow-up, destroy, pre-modify, drop, post-modify); horizontal to final span
	/// ids 1 to 7.
	/// </summary>
	public const int CHAIN_HORIZONTAL = (int)ChainType.Updated;
	public const int CHAIN_LINE = (int)ChainType.Matched;
	public const int CHAIN_BOMB = (int)ChainType.Blownup;
	public const int CHAIN_SNOWFLAKE = (int)ChainType.Destroyed;
	public const int CHAIN_SNOWBALL = (int)ChainType.PreModify;
	public const int CHAIN_CIRCLE = (int)ChainType.Dropped;
	public const int CHAIN_FINAL = (int)ChainType.PostModify;

	public const int LIGHTNING_CHAIN = (int)ChainType.Matched;
	public const int RAINBOW_CHAIN = (int)ChainType.Blownup;
	public const int ICE_CHAIN = (int)ChainType.Updated;
	public const int DROP_CHAIN = (int)ChainType.Dropped;
	public const int LOCK_CHAIN = (int)ChainType.PreModify;
	public const int UNLOCK_CHAIN = (int)ChainType.PostModify;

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
