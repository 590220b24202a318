namespace BubbleBirds5.Bundle
{
	/// <summary>
	/// Stages of one BundleLoadData: not started, opening the bundle file, serving the asset
	/// requests, then complete or fail.
	/// </summary>
	public enum StateLoadBundle
	{
		none,
		loading,
		sendAsset,
		complete,
		fail
	}
}
