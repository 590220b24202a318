/*
 * Describes the current user by account type, ID and info, and converts to and from a JSON object
 * holding "type", "id" and "info". The constructor is private, so the static factories and Clone
 * create every instance. UpdateInfo replaces the info when a newer copy for the same ID differs,
 * and then raises Change.
 */
using System;
using Boomlagoon.JSON;
using CalveVel.Helpers;

namespace CalveVel.Users
{
    /// <summary>
    /// Класс, описывающий пользователя.
    /// </summary>
    public class User
    {
        public event Action<User> Change;

        public UserType Type { get; private set; }
        public string ID { get; private set; }
        public UserInfo Info { get; private set; }

        private User()
        {

        }

        public static User Default
        {
            get
            {
                var s = new User();
                s.Type = UserType.Anonymus;
                s.ID = UIDUtility.GetDeviceID();
                s.Info = UserInfo.Empty;
                return s;
            }
        }

        /// <summary>
        /// Builds the same anonymous device-ID user as Default, as a new instance on each read.
        /// </summary>
        public static User Empty
        {
            get
            {
                var s = new User();
                s.Type = UserType.Anonymus;
                s.ID = UIDUtility.GetDeviceID();
                s.Info = UserInfo.Empty;
                return s;
            }
        }

        /// <summary>
        /// Info is cloned, so later edits to the caller's object do not reach this user; a null
        /// info throws on the Clone call.
        /// </summary>
        public static User Create(UserType type, string id, UserInfo info)
        {
            var s = new User();
            s.Type = type;
            s.ID = id;
            s.Info = info.Clone();
            return s;
        }

        public static User Parse(string str)
        {
            return Parse(JSONObject.Parse(str));
        }

        public static User Parse(JSONObject obj)
        {
            var user = new User();
            // The type is read without a ContainsKey check, while a missing id or info key leaves
            // ID or Info null.
            user.Type = (UserType)(int)obj.GetNumber("type");

            if (obj.ContainsKey("id"))
            {
                user.ID = obj.GetString("id");
            }

            if (obj.ContainsKey("info"))
            {
                user.Info = UserInfo.Parse(obj.GetObject("info"));
            }

            return user;
        }

        /// <summary>
        /// A Facebook user wins, with user1 checked first. If neither is Facebook, the result is
        /// anonymous with user1's ID and info. Info is cloned in every branch.
        /// </summary>
        public static User Merge(User user1, User user2)
        {
            var s = new User();
            if (user1.Type == UserType.Facebook)
            {
                s.Type = UserType.Facebook;
                s.ID = user1.ID;
                s.Info = user1.Info.Clone();
            }
            else if (user2.Type == UserType.Facebook)
            {
                s.Type = UserType.Facebook;
                s.ID = user2.ID;
                s.Info = user2.Info.Clone();
            }
            else
            {
                s.Type = UserType.Anonymus;
                s.ID = user1.ID;
                s.Info = user1.Info.Clone();
            }

            return s;
        }

        public void UpdateInfo(UserInfo info)
        {
            // Info for a different ID is ignored, and an equal copy changes nothing and raises no
            // event.
            if (info.ID == Info.ID)
            {
                if (!info.Equals(Info))
                {
                    Info = info.Clone();
                    // Change is raised only when its delegate has a target. Target belongs to the
                    // last subscriber and is null for a static method, and Equals(null) is true
                    // for a destroyed Unity object.
                    if (Change != null && Change.Target != null && !Change.Target.Equals(null))
                    {
                        Change(this);
                    }
                }
            }
        }

        public override string ToString()
        {
            return ToJSON().ToString();
        }

        public JSONObject ToJSON()
        {
            // The enum is stored as a JSON number, which Parse turns back through an int cast.
            var obj = new JSONObject
                          {
                              {"type", (double)Type},
                              {"id", ID},
                              {"info", Info.ToJSON()}
                          };

            return obj;
        }

        public User Clone()
        {
            var s = new User();
            s.Type = Type;
            s.ID = ID;
            s.Info = Info.Clone();
            return s;
        }

        public override bool Equals(object obj)
        {
            var user = obj as User;
            if (user == null)
                return false;

            return Equals(user);
        }

        /// <summary>
        /// ID is not compared, so two users of the same type with equal info are equal; GetHashCode
        /// uses the same two fields.
        /// </summary>
        protected bool Equals(User other)
        {
            return Type == other.Type && Info.Equals(other.Info);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return ((int)Type * 397) ^ (Info == null ? 0 : Info.GetHashCode());
            }
        }
    }
}
