/*
 * Supplies the app-specific part of an images query, a JSON object whose one "images" field holds
 * an empty string; the base class takes the app name.
 */
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Request;

namespace Melteria.XsfClient.Modules.Images
{
    public class ImagesRequestModel : AppSpecifiedRequestModel
    {
        public ImagesRequestModel(string appName) : base(appName)
        {
        }

        protected override JSONObject GetJson()
        {
            var json = new JSONObject();
            json.AddField("images", string.Empty);
            return json;
        }
    }
}
