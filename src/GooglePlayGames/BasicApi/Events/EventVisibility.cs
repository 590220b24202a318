/*
 * Values start at 1, so the default value 0 matches no named member.
 */
namespace GooglePlayGames.BasicApi.Events
{
	public enum EventVisibility
	{
		Hidden = 1,
		Revealed = 2,
    }


}
