/*
 * Builds a profile request as an "op_list" array with one entry per operation. Each entry has an
 * "op" name, which is "$" plus the lowercased enum name, a "key", and optionally a "val".
 * OperationData holds either a single Value or an array of Values, depending on the constructor
 * used. Class values other than strings go through Unity's JsonUtility and are parsed back into
 * JSONObject, while int, float, string, bool and long are written directly.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Request;

namespace Melteria.XsfClient.Modules.Profile
{
    public class OperationData
    {
        /// <summary>
        /// Single-value form; a null value sends the operation with no "val" field.
        /// </summary>
        public OperationData(OperationType type, string key, object value = null)
        {
            Type = type;
            Key = key;
            Value = value;
        }

        /// <summary>
        /// Array form; Value stays null and the items become a "val" array.
        /// </summary>
        public OperationData(OperationType type, string key, object[] value)
        {
            Type = type;
            Key = key;
            Values = value;
        }

        public OperationType Type { get; }
        public string Key { get; }
        public object Value { get; }
        public object[] Values { get; }
    }

    public class ProfileRequestModel : XsfRequestModel
    {
        /// <summary>
        /// A capacity of 1 fits the single-operation constructors; the list grows for the batch
        /// form.
        /// </summary>
        readonly List<OperationData> _operations = new List<OperationData>(1);

        public ProfileRequestModel(OperationType type, string key, object value = null)
        {
            _operations.Add(new OperationData(type, key, value));
        }

        /// <summary>
        /// An object[] argument binds to this overload rather than the single-value one, because
        /// object[] is the more specific match.
        /// </summary>
        public ProfileRequestModel(OperationType type, string key, object[] value)
        {
            _operations.Add(new OperationData(type, key, value));
        }

        public ProfileRequestModel(IEnumerable<OperationData> operations)
        {
            _operations.AddRange(operations);
        }

        protected override JSONObject ToJson()
        {
            var data = new JSONObject();
            var jsonArray = new JSONObject(JSONObject.Type.ARRAY);
            data.AddField("op_list", jsonArray);

            foreach (var op in _operations)
            {
                var jop = new JSONObject();
                // The lowercasing keeps no separators, so a member named AddItem becomes
                // "$additem".
                jop.AddField("op", "$" + op.Type.ToString().ToLowerInvariant());
                jop.AddField("key", op.Key);

                // Values is checked before Value; with neither set, the entry has only op and key.
                if (op.Values != null)
                    AddObjects(jop, op);
                else if (op.Value != null)
                    AddObject(jop, op.Value.GetType(), op);

                jsonArray.Add(jop);
            }

            return data;
        }

        void AddObject(JSONObject jop, System.Type type, OperationData op)
        {
            // Any class other than string is serialized by JsonUtility and parsed back, so it
            // nests as JSON rather than as a quoted string. Value types other than int, float,
            // bool and long, such as double or enums, match no branch and add no "val" field.
            if (type.IsClass && type != typeof(string))
            {
                string json1 = UnityEngine.JsonUtility.ToJson(op.Value);
                JSONObject json2 = JSONObject.Create(json1, -2, false, false);

                jop.AddField("val", json2);
            }
            else if (type == typeof(int)) jop.AddField("val", (int)op.Value);
            else if (type == typeof(float)) jop.AddField("val", (float)op.Value);
            else if (type == typeof(string)) jop.AddField("val", (string)op.Value);
            else if (type == typeof(bool)) jop.AddField("val", (bool)op.Value);
            else if (type == typeof(long)) jop.AddField("val", (long)op.Value);
        }

        void AddObjects(JSONObject jop, OperationData op)
        {
            var array = new JSONObject(JSONObject.Type.ARRAY);

            foreach (var val in op.Values)
            {
                // A null element throws here, because GetType is called on it.
                System.Type type = val.GetType();

                // Same type rules as AddObject. Elements of other value types are skipped, so the
                // array can be shorter than Values.
                if (type.IsClass && type != typeof(string))
                {
                    string json1 = UnityEngine.JsonUtility.ToJson(val);
                    JSONObject json2 = JSONObject.Create(json1, -2, false, false);

                    array.Add(json2);
                }
                else if (type == typeof(int)) array.Add((int)val);
                else if (type == typeof(float)) array.Add((float)val);
                else if (type == typeof(string)) array.Add((string)val);
                else if (type == typeof(bool)) array.Add((bool)val);
                else if (type == typeof(long)) array.Add(new JSONObject(JSONObject.Type.NUMBER) { n = (long)val });
            }

            // An empty Values array still sends "val" as an empty array.
            jop.AddField("val", array);
        }
    }
}
