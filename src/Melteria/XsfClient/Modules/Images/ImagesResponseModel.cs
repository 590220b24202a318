/*
 * Turns the images answer into a list of Image records, one per top-level key. The key becomes the
 * title, and its object supplies the "hash" and "way" strings.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Models.Response;

namespace Melteria.XsfClient.Modules.Images
{
    public class ImagesResponseModel : XsfAnswerModel
    {
        public IEnumerable<Image> Images { get; private set; }
        
        protected override void InitFromJson(Extensions.JSONObject.JSONObject json)
        {   
            List<Image> images = new List<Image>();
            
            // Keys are read in the JSON object's order; quoted string values are unwrapped by the
            // Trim.
            foreach (var key in json.keys)
            {
                var inappJson = json[key];
                string title = key;
                string hash = inappJson["hash"].ToString().Trim('"');
                string way = inappJson["way"].ToString().Trim('"');
                
                Image image = new Image(title, hash, way);
                images.Add(image);
            }

            // An empty answer object gives an empty list, not null.
            Images = images;
            
        }
        
        public class Image {
            public Image(string title, string hash, string way)
            {
                Title = title;
                Hash = hash;
                Way = way;
            }

            public string Title { get; private set; }
            public string Hash { get; private set; }
            public string Way { get; private set; }            
        }
    }
}
