/*
 * Unknown is -1 and Shown starts at 1, so the default value 0 names no member.
 */
namespace GooglePlayGames.BasicApi
{
	public enum VideoCaptureOverlayState {
		Unknown = -1,
		Shown = 1,
		Started = 2,
		Stopped = 3,
		Dismissed = 4,
    }


}
