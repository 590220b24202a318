/*
 * Base for response models. FromJson lets a subclass choose the relevant JSON node through
 * GetJsonAnswer, stores it as RawJson, then calls InitFromJson to fill typed properties. InitText
 * keeps the raw body separately.
 */
using Melteria.XsfClient.Exceptions;
using Melteria.XsfClient.Extensions.JSONObject;

namespace Melteria.XsfClient.Models.Response
{
    public abstract class ResponseModel
    {
        public JSONObject RawJson { get; private set; }
        
        public string RawText { get; private set; }

        protected abstract void InitFromJson(JSONObject json);

        protected virtual JSONObject GetJsonAnswer(JSONObject json)
        {
            return json;
        }
        
        public void FromJson(JSONObject json)
        {
            // A NullReferenceException thrown while the node is selected or read is rethrown as a
            // parsing error naming the concrete model type. Other exceptions pass through
            // unchanged.
            try
            {
                RawJson = GetJsonAnswer(json);
                InitFromJson(RawJson);
            }
            catch (System.NullReferenceException)
            {
                throw new ResponseParsingException(GetType().FullName);
            }
        }

        public void InitText(string raw)
        {
            RawText = raw;
        }
    }
}
