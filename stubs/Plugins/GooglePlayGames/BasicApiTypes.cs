// Stand-in for Google Play Games' BasicApi types that the game and the plug-in's own files name.
using System;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        private PlayGamesClientConfiguration()
        {
        }

        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }

    /// <summary>
    /// What the platform knows of one achievement of the signed-in player.
    /// </summary>
    public class Achievement
    {
        public string Id { get; set; }

        public int CurrentSteps { get; set; }

        public bool IsUnlocked { get; set; }
    }

    public class PlayerStats
    {
    }

    public enum CommonStatusCodes
    {
        Success = 0,
        SignInRequired = 4,
        InternalError = 8
    }

    public enum ResponseStatus
    {
        Success = 1,
        InternalError = -2,
        NotAuthorized = -3
    }
}

namespace GooglePlayGames.BasicApi.Events
{
    public interface IEvent
    {
    }
}

namespace GooglePlayGames.BasicApi.Multiplayer
{
    public class Invitation
    {
    }

    public class TurnBasedMatch
    {
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    internal class TokenClient
    {
    }

    internal class PlatformConfiguration
    {
    }
}

namespace GooglePlayGames.Native.Cwrapper
{
    internal static class Types
    {
    }
}
