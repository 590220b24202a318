/*
 * Extension methods that add a sequence of ints or strings to a JSONObject as a new array field
 * under the given key. They keep the sequence order and return the same object so calls can be
 * chained. The list must be non-null, since foreach over null throws NullReferenceException.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Extensions.JSONObject;

namespace Melteria.XsfClient.Extensions
{
    public static class CustomJsonExtensions
    {
        public static JSONObject.JSONObject AddField(this JSONObject.JSONObject json, string key, IEnumerable<int> list)
        {
            var jsonOut = new JSONObject.JSONObject(JSONObject.JSONObject.Type.ARRAY);
            foreach (var find in list)
            {
                jsonOut.Add(find);
            }
           
            json.AddField(key,  jsonOut);
            return json;
        }    

        
        public static JSONObject.JSONObject AddField(this JSONObject.JSONObject json, string key, IEnumerable<string> list)
        {
            var jsonOut = new JSONObject.JSONObject(JSONObject.JSONObject.Type.ARRAY);
            foreach (var find in list)
            {
                jsonOut.Add(find);
            }
           
            json.AddField(key,  jsonOut);
            return json;
        }    
    }
}
