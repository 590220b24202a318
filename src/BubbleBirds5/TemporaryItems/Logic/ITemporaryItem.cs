/*
 * Timed item initialized by id and extended by AddTimer with an optional callback, exposing
 * IsActive and RemainTime.
 */
using System;
using Newtonsoft.Json;

namespace BubbleBirds5.TemporaryItems.Logic {
    public interface ITemporaryItem {
        string Id { get; }
        bool IsActive { get; }
        TimeSpan RemainTime { get; }

        void Initialize(string id);
        void AddTimer(TimeSpan timer);
        void AddTimer(TimeSpan timer, Action onCompleteAdd);
        void Remove();
        void Stop();
    }
}
