/*
 * Builds the request body for an exchange call. Each ExchangeItem becomes a field named by its
 * title, and each of its operations becomes either the string "all" or an array of ids. Items and
 * operations are stored as given and are only walked when ToJson runs. The nested ExchangeItem and
 * ExchangeOperation classes are plain carriers that the serializer reads.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Extensions.JSONObject;

namespace Melteria.XsfClient.Modules.Exchange
{
    public class ExchangeRequestModel : ExchangeBaseRequestModel
    {
        private readonly IEnumerable<ExchangeItem> _items;

        public ExchangeRequestModel(IEnumerable<ExchangeItem> items)
        {
            _items = items;
        }

        protected override JSONObject ToJson()
        {
            var json = new JSONObject();
            var items = new JSONObject();

            foreach (var item in _items)
            {
                var itemJson = new JSONObject();

                foreach (var operation in item.Operations)
                {
                    // When ToAll is set, the Ids array is never read, so it may stay null.
                    if (operation.ToAll)
                    {
                        itemJson.AddField(operation.Type.ToString(), "all");
                    }
                    else
                    {
                        var operationJson = new JSONObject();

                        // With ToAll false, Ids must be non-null, or this foreach throws; ids are
                        // written in array order.
                        foreach (var id in operation.Ids)
                            operationJson.Add(id);

                        // Uses the lowercase wire key from Strings, e.g. ModestBeg is written as
                        // "modest_beg".
                        itemJson.AddField(Strings.GetOperationKey(operation.Type), operationJson);
                    }
                }

                items.AddField(item.ItemTitle, itemJson);
            }

            // All items nest under the "begging" key, the same key the response parser reads from.
            json.AddField(Strings.BEGGING, items);

            return json;
        }
        
        
        public class ExchangeItem 
        {
            public ExchangeItem(string itemTitle, IEnumerable<ExchangeOperation> operations)
            {
                ItemTitle = itemTitle;
                Operations = operations;
            }

            public string ItemTitle { get; private set; }
            public IEnumerable<ExchangeOperation> Operations { get; private set; }
        }

        public class ExchangeOperation
        {
            /// <summary>
            /// The defaults describe an operation on everyone: ToAll true and no ids.
            /// </summary>
            public ExchangeOperation(OperationType type, bool toAll = true, string[] ids = null)
            {
                Type = type;
                ToAll = toAll;
                Ids = ids;
            }

            public OperationType Type { get; private set; }
            public bool ToAll { get; private set; }
            public string[] Ids { get; private set; }
        }
    }
}
