namespace BubbleBirds5.Bundle
{
	/// <summary>
	/// Why a request failed: the bundle could not be opened, or it does not hold the asset.
	/// </summary>
	public enum LoadAssetErrorCode
	{
		errorBundle,
		errorAsset
	}
}
