using System;
using GooglePlayGames.BasicApi.Events;

namespace GooglePlayGames
{
    /// <summary>
    ///  Delegate that can be used for turn-based event reports
    /// </summary>
    /// <param name='id'>identifier</param>
    /// <param name='progress'>Progress of the event.</param>
    /// <param name='callback'>Callback.</param>
    internal delegate void ReportProgress (string id, double progress, Action<bool> callback);
}
