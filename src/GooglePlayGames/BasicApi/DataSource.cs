/*
 * Explicit values 0 and 1, so ReadCacheOrNetwork is the default value.
 */
namespace GooglePlayGames.BasicApi
{
	public enum DataSource {
		ReadCacheOrNetwork = 0,
		ReadNetworkOnly = 1,
	}
}
