namespace BubbleBirds5.Bundle
{
	using System;

	/// <summary>
	/// One asset request as the loader sees it: which asset of which bundle, of what type, and
	/// where the result or the failure goes.
	/// </summary>
	public interface IRequestLoadAsset
	{
		string AssetName { get; }

		string BundleName { get; }

		Type TypeData { get; }

		void LoadComplete(UnityEngine.Object loadAsset);

		void LoadFail(FailRequestLoad err);
	}
}
