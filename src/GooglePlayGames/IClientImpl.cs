using System;
using GooglePlayGames.BasicApi;
using GooglePlayGames.Native;
using GooglePlayGames.Native.PInvoke;

namespace GooglePlayGames
{
    /// <summary>
    /// Marked internal, so only code in the same assembly can implement or call this.
    /// </summary>
    internal interface IClientImpl
    {
        /// <summary>
        /// Returns tokens with blocking callbacks, if reset is NO, it returns cached tokens (no callback). 
        /// If reset is YES this method will return a new set of tokens with Notification Cetner Invitation/Multiplayer notification
        /// </summary>
        /// <param name="reset">If set to <c>true</c> resets cached tokens.</param>
        /// <returns>The token client.</returns>
        TokenClient CreateTokenClient(bool reset);

        PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);

        /// <summary>
        /// apiClientPtr is a native handle passed as an IntPtr. The stats and a CommonStatusCodes
        /// value come back through the callback.
        /// </summary>
        void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
        void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
    }
}
