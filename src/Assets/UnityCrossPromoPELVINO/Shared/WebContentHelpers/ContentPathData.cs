namespace Assets.UnityCrossPromoPELVINO.Shared.WebContentHelpers
{
	/// <summary>
	/// Where one piece of cached content comes from and where its copy is kept.
	/// </summary>
	public class ContentPathData
	{
		public ContentPathData(string serverUri, string localPath)
		{
			ServerUri = serverUri;
			LocalPath = localPath;
		}

		public string ServerUri { get; private set; }
		public string LocalPath { get; private set; }
	}
}
