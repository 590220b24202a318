/*
 * Parses the server's exchange answer into two lists. Under the "begging" object, the "answer"
 * part maps each item title to its operations plus one "timeout" entry, and each operation holds a
 * list of users with a uid and a name. The "statuses" part maps each item title to per-operation
 * tables of user id to integer. Operation keys in the answer stay raw strings, while status keys
 * are converted to OperationType values.
 */
using System.Collections.Generic;
using System.Linq;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Response;

namespace Melteria.XsfClient.Modules.Exchange
{
    public class ExchangeResponseModel : XsfAnswerModel
    {
        public IEnumerable<ExchangeItem> Items { get; private set; }
        public IEnumerable<ExchangeStatus> Statuses { get; private set; }

        protected override void InitFromJson(JSONObject obj)
        {
            var itemsJson = obj[Strings.BEGGING][Strings.ANSWER];
            var items = new List<ExchangeItem>();

            // Each key is an item title; its value is an object whose keys are operation names
            // plus "timeout".
            foreach (var key in itemsJson.keys)
            {
                var operationsJson = itemsJson[key];
                var operations = new List<ExchangeOperation>();

                foreach (var operationKey in operationsJson.keys)
                {

                    // The timeout entry is a number, not a user list, so it is skipped here and
                    // read after the loop.
                    if (operationKey == Strings.TIMEOUT)
                        continue;

                    // String values come back quoted from ToString, hence the Trim. Two entries
                    // with the same uid make ToDictionary throw ArgumentException.
                    var users = operationsJson[operationKey].list
                        .ToDictionary(x => x[Strings.UID].ToString().Trim('"'), x => x[Strings.NAME].ToString().Trim('"'));

                    var operation = new ExchangeOperation(operationKey, users);

                    operations.Add(operation);
                }

                // A timeout of "30" or 30 both give 30 once the quotes are trimmed; a value that
                // is not a whole number makes int.Parse throw.
                var timeout = int.Parse(operationsJson[Strings.TIMEOUT].ToString().Trim('"'));
                var item = new ExchangeItem(key, timeout, operations);
                items.Add(item);
            }

            Items = items;

            // The statuses section is a sibling of the answer section inside "begging", not nested
            // in it.
            var statusesJson = obj[Strings.BEGGING][Strings.STATUSES];
            var statuses = new List<ExchangeStatus>();

            foreach (var key in statusesJson.keys)
            {
                var itemJson = statusesJson[key];
                var operationDictionary = new Dictionary<OperationType, Dictionary<string, int>>();

                foreach (var opKey in itemJson.keys)
                {
                    var opJson = itemJson[opKey];

                    // Each user id maps to the integer parsed from its value, e.g. {"u1": "2"}
                    // gives u1 → 2.
                    var usersDictionary = opJson.keys
                        .ToDictionary(x => x, x => int.Parse(opJson[x].ToString().Trim('"')));

                    // Operation keys are parsed case-insensitively into OperationType, so "donate"
                    // matches Donate; a key with no matching enum name throws. Underscores are
                    // dropped first, so multi-word keys such as "modest_beg" match the enum name
                    // written without them.
                    var operationType = (OperationType)System.Enum.Parse(typeof(OperationType), opKey.Replace("_", ""), true);
                    // Two keys that parse to the same type, such as "modest_beg" and "modestbeg",
                    // make Add throw.
                    operationDictionary.Add(operationType, usersDictionary);
                }

                var status = new ExchangeStatus(key, operationDictionary);
                statuses.Add(status);
            }

            Statuses = statuses;
        }
        
        
        public class ExchangeItem 
        {
            public ExchangeItem(string itemTitle, int timeout, IEnumerable<ExchangeOperation> operations)
            {
                ItemTitle = itemTitle;
                Timeout = timeout;
                Operations = operations;
            }

            public string ItemTitle { get; private set; }
            public int Timeout { get; private set; }
            public IEnumerable<ExchangeOperation> Operations { get; private set; }
        }

        public class ExchangeOperation 
        {
            public ExchangeOperation(string operationKey, IDictionary<string, string> users)
            {
                OperationKey = operationKey;
                Users = users;
            }

            public string OperationKey { get; private set; }
            public IDictionary<string, string> Users { get; private set; }
        }

        public class ExchangeStatus
        {
            public ExchangeStatus(string item, Dictionary<OperationType, Dictionary<string, int>> statuses)
            {
                Item = item;
                Statuses = statuses;
            }

            public string Item { get; private set; }
            public Dictionary<OperationType, Dictionary<string, int>> Statuses { get; private set; }
        }  
    }
}
