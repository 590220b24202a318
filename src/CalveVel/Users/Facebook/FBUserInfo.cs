/*
 * Fills UserInfo from a Facebook user JSON object, reading the ID, both names, gender, the lower
 * bound of the age range and a nested picture. Each field is set only when its key is present.
 * Instances are made only through the static Parse methods.
 */
using System.Text;
using Boomlagoon.JSON;
using CalveVel.Helpers;

namespace CalveVel.Users.Facebook
{
    public class FBUserInfo : UserInfo
    {
        

        private FBUserInfo()
        {

        }

        /// <summary>
        /// Load does not read this flag; it keeps its default until set from outside.
        /// </summary>
        public bool InGame { get; set; }

        public static FBUserInfo Parse(string str)
        {
            return Parse(JSONObject.Parse(str));
        }

        public static FBUserInfo Parse(JSONObject obj)
        {
            var info = new FBUserInfo();
            info.Load(obj);
            return info;
        }

        public override void Load(JSONObject obj)
        {
            if (obj.ContainsKey("id"))
            {
                ID = obj.GetString("id");
            }

            if (obj.ContainsKey("name"))
            {
                Name = UserInfo.DecodeFromUtf8(obj.GetString("name"));
            }

            if (obj.ContainsKey("first_name"))
            {
                ShortName = UserInfo.DecodeFromUtf8(obj.GetString("first_name"));
            }

            if (obj.ContainsKey("gender"))
            {
                var genderStr = obj.GetString("gender");
                // Only "female" and "male" are mapped; any other value leaves Gender as it was.
                if (genderStr == "female")
                {
                    Gender = GenderType.Female;
                }
                else if (genderStr == "male")
                {
                    Gender = GenderType.Male;
                }
            }

            if (obj.ContainsKey("age_range"))
            {
                var tempObj = obj.GetObject("age_range");
                if (tempObj.ContainsKey("min"))
                {
                    // Age takes the minimum of the range, so a range with min 18 gives 18; a range
                    // without min leaves Age unchanged.
                    Age = (int)tempObj.GetNumber("min");
                }
            }

            if (obj.ContainsKey("picture"))
            {
                // The picture value goes to FBPictureInfo.Parse, which reads its fields from a
                // nested "data" object.
                Picture = FBPictureInfo.Parse(obj.GetObject("picture"));
            }
        }

        /// <summary>
        /// Only another FBUserInfo can compare equal; the rest of the comparison is done as a
        /// UserInfo.
        /// </summary>
        public override bool Equals(object obj)
        {
            var user = obj as FBUserInfo;
            if (user == null)
                return false;

            return Equals((UserInfo)user);
        }
    }
}
