/*
 * Unknown is -1 and SD through FullHD are 0 to 3, so the default value is SD.
 */
namespace GooglePlayGames.BasicApi
{
	public enum VideoQualityLevel
	{
		Unknown = -1,
		SD = 0,
		HD = 1,
		XHD = 2,
		FullHD = 3,
    }
}
