/*
 * Describes one change list of downloadable content: ids, a mandatory flag, a version and a zip
 * link, with a separate JSONObject list for each ListType that SetList or AddListItem fills.
 * IsProcessingRequired asks about one list type, and ListProcessed takes that type with its
 * IContentProcessResult; ProcessResult exposes a result.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace CalveVel.Download.Model.Components
{
    public interface IContentChangeList
    {
        int ListId { get; }

        bool IsMandatory { get; }

        int PackId { get; }

        Version ContentVersion { get; }

        IContentProcessResult ProcessResult { get; }

        void SetList(ListType type, JSONObject fileList);

        void AddListItem(ListType type, KeyValuePair<string, JSONValue> item, bool zipItem = false);

        void SetContentVersion(Version version);

        void SetMandatoryFlag();

        void SetZipLink(string newLink);

        string GetZipLink();

        JSONObject GetList(ListType type, bool notNull = false);

        void SetTotalItemsCount(int totalCount, int packId);

        bool IsProcessingRequired(ListType listType);

        void ListProcessed(ListType listType, IContentProcessResult processResult);
    }
}
