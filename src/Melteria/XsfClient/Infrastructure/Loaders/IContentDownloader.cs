/*
 * Fetches content from a URL and reports either a string result or a string error through
 * callbacks.
 */
using System;

namespace Melteria.XsfClient.Infrastructure.Loaders
{
    public interface IContentDownloader
    {
        void Load(string url, Action<string> onSuccess, Action<string> onError);
    }
}
