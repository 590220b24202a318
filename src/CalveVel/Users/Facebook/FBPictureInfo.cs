/*
 * Reads a Facebook profile picture description into the UserIconInfo fields, expecting the values
 * inside a "data" object. Instances come only from the static Parse methods. Keys missing from the
 * data leave the defaults: a silhouette with an empty URL and zero size.
 */
using System;
using System.Text;
using Boomlagoon.JSON;
using UnityEngine;

namespace CalveVel.Users.Facebook
{
    public class FBPictureInfo : UserIconInfo
    {
        private FBPictureInfo()
        {
            IsSilhouette = true;
            URL = string.Empty;
            Height = 0;
            Width = 0;
        }

        public static FBPictureInfo Parse(string str)
        {
            return Parse(JSONObject.Parse(str));
        }

        public static FBPictureInfo Parse(JSONObject obj)
        {
            var info = new FBPictureInfo();
            info.Load(obj);
            return info;
        }

        public override void Load(JSONObject jsonObject)
        {
             var obj = jsonObject.GetObject("data");
             if (obj.ContainsKey("is_silhouette"))
             {
                 IsSilhouette = obj.GetBoolean("is_silhouette");
             }
             if (obj.ContainsKey("url"))
             {
                 URL = obj.GetString("url");
                 // Removing backslashes turns escaped slashes such as \/ into /.
                 URL = URL.Replace("\\", string.Empty);                 
             }
             if (obj.ContainsKey("height"))
             {
                 // The cast drops any fractional part of the JSON number.
                 Height = (int)obj.GetNumber("height");
             }
             if (obj.ContainsKey("width"))
             {
                 Width = (int)obj.GetNumber("width");
             }
        }
    }
}
