/*
 * Describes a user's avatar image by URL, size and whether it is a placeholder silhouette, with
 * JSON load and save, value equality and copying. ToJSON writes the keys url, silhoette, width and
 * height, and Load reads them back, leaving each field as it was when its key is absent.
 * FBPictureInfo derives from it with its own Load.
 */
using System;
using System.Text;
using Boomlagoon.JSON;

namespace CalveVel.Users
{
    public class UserIconInfo
    {
        /// <summary>
        /// An icon built without a URL counts as a silhouette, while the URL constructor marks it
        /// as a real picture.
        /// </summary>
        public UserIconInfo()
        {
            IsSilhouette = true;
        }

        public UserIconInfo(string url)
        {
            URL = url;
            IsSilhouette = false;
        }

        public string URL { get; protected set; }

        public int Width { get; protected set; }

        public int Height { get; protected set; }

        public bool IsSilhouette { get; protected set; }

        public void SetUserIconInfo(string url, int width, int height)
        {
            URL = url;
            Width = width;
            Height = height;
            IsSilhouette = true;
        }

        public virtual void Load(string str)
        {
            Load(JSONObject.Parse(str));
        }

        /// <summary>
        /// The key "sihouette" is read here, as is "silhoette", which ToJSON writes. A round trip
        /// therefore keeps the silhouette flag.
        /// </summary>
        public virtual void Load(JSONObject jsonObject)
        {
            if (jsonObject.ContainsKey("url"))
            {
                URL = jsonObject.GetString("url");
            }
            if (jsonObject.ContainsKey("sihouette"))
            {
                IsSilhouette = jsonObject.GetBoolean("sihouette");
            }
            else if (jsonObject.ContainsKey("silhoette"))
            {
                IsSilhouette = jsonObject.GetBoolean("silhoette");
            }
            if (jsonObject.ContainsKey("width"))
            {
                // Numbers are truncated to int, so 48.7 becomes 48.
                Width = (int)jsonObject.GetNumber("width");
            }
            if (jsonObject.ContainsKey("height"))
            {
                Height = (int)jsonObject.GetNumber("height");
            }
        }

        /// <summary>
        /// Property values go out as they are, so a null URL from the default constructor is
        /// written as the url value.
        /// </summary>
        public virtual JSONObject ToJSON()
        {
            var obj = new JSONObject
                          {
                              {"url", URL},
                              {"silhoette", IsSilhouette},
                              {"width", Width},
                              {"height", Height},
                          };

            return obj;
        }

        public override bool Equals(object obj)
        {
            var info = obj as UserIconInfo;
            if (info == null)
                return false;

            return Equals(info);
        }

        /// <summary>
        /// All four fields take part in the comparison, and GetHashCode mixes the same four using
        /// the factor 397.
        /// </summary>
        protected bool Equals(UserIconInfo other)
        {
            return string.Equals(URL, other.URL) && IsSilhouette.Equals(other.IsSilhouette) &&
                   Width == other.Width && Height == other.Height;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = (URL == null ? 0 : URL.GetHashCode());
                hashCode = (hashCode * 397) ^ IsSilhouette.GetHashCode();
                hashCode = (hashCode * 397) ^ Width;
                hashCode = (hashCode * 397) ^ Height;
                return hashCode;
            }
        }

        /// <summary>
        /// Creates a base UserIconInfo, so a cloned FBPictureInfo comes back as the base type with
        /// the same four values.
        /// </summary>
        public virtual UserIconInfo Clone()
        {
            var info = new UserIconInfo();
            info.Height = Height;
            info.IsSilhouette = IsSilhouette;
            info.URL = URL;
            info.Width = Width;
            return info;
        }
    }
}
