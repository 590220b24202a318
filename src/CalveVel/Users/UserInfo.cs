/*
 * Holds a player's profile (id, display name, short name, age, gender and picture) and converts it
 * to and from JSON. Parse starts from a default local-player instance and then applies whatever
 * keys the JSON carries through Load, so keys that are absent keep their defaults. Names pass
 * through DecodeFromUtf8, which turns backslash-u escapes into characters, and then through
 * setters that cap their length. ToJSON writes the same keys that Load reads. Equals, GetHashCode
 * and Clone all cover the same six properties.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Boomlagoon.JSON;

namespace CalveVel.Users {
    public class UserInfo {

        private string _name;
        private string _shortName;

        /// <summary>
        /// Name and ShortName both come from the same input but are cut to different limits. An
        /// 18-character name is kept whole as Name, but ShortName becomes its first 12 characters
        /// plus "...".
        /// </summary>
        public UserInfo(string id, string name, int age, GenderType gender) {
            Name = DecodeFromUtf8(name);
            ShortName = DecodeFromUtf8(name);
            ID = id;
            Age = age;
            Gender = gender;
            Picture = new UserIconInfo();
        }

        /// <summary>
        /// These defaults back Empty, Parse and Clone. The ID comes from the device, so a parsed
        /// object whose JSON lacks "id" keeps this device's ID.
        /// </summary>
        protected UserInfo() {
            ShortName = "Player";
            Name = "Local Player";
            Gender = GenderType.Unknown;
            Age = 1;
            ID = UIDUtility.GetDeviceID();
            Picture = new UserIconInfo();
        }

        public string Name {
            get {
                return _name;
            }
            // A value longer than 20 characters is stored as its first 17 characters plus "...",
            // so a stored Name is never longer than 20 characters.
            protected set {
                _name = CheckStringLength( value, 20 );
            }
        }

        public string ShortName {
            get {
                return _shortName;
            }
            // The same rule applies with a 15-character cap: a longer value keeps 12 characters
            // plus "...".
            protected set {
                _shortName = CheckStringLength( value, 15 );
            }
        }

        public string ID { get; protected set; }
        public int Age { get; protected set; }
        public GenderType Gender { get; protected set; }
        public UserIconInfo Picture { get; protected set; }

        /// <summary>
        /// Every access returns a fresh default instance, so two reads give two different objects.
        /// </summary>
        public static UserInfo Empty {
            get { return new UserInfo(); }
        }

        public virtual void Load( string str ) {
            Load( JSONObject.Parse( str ) );
        }

        /// <summary>
        /// Only keys present in the object overwrite properties, and missing keys leave the current
        /// values as they are, so Load can apply partial updates. Gender and age arrive as JSON
        /// numbers and are cast; the age cast drops any fraction, so 30.9 becomes 30.
        /// </summary>
        public virtual void Load( JSONObject obj ) {
            if ( obj.ContainsKey( "id" ) ) {
                ID = obj.GetString( "id" );
            }

            if ( obj.ContainsKey( "name" ) ) {
                Name = DecodeFromUtf8( obj.GetString( "name" ) );
            }
            if ( obj.ContainsKey( "shortName" ) ) {
                ShortName = DecodeFromUtf8( obj.GetString( "shortName" ) );
            }
            if ( obj.ContainsKey( "gender" ) ) {
                Gender = (GenderType) obj.GetNumber("gender");
            }
            if ( obj.ContainsKey( "age" ) ) {
                Age = (int) obj.GetNumber( "age" );
            }
            if ( obj.ContainsKey( "picture" ) ) {
                // A new UserIconInfo is created before loading, so picture data never merges into
                // the previous picture object.
                Picture = new UserIconInfo();
                Picture.Load( obj.GetObject( "picture" ) );
            }
        }

        public static UserInfo Parse( string str ) {
            return Parse( JSONObject.Parse( str ) );
        }

        /// <summary>
        /// This always builds a base UserInfo, even when called through a subclass, and then fills
        /// it through Load.
        /// </summary>
        public static UserInfo Parse( JSONObject obj ) {
            var inst = new UserInfo();
            inst.Load( obj );
            return inst;
        }

        public static string DecodeFromUtf8( string input ) {
            Regex regex = new Regex( "\\\\[uU]([0-9A-F]{4})", RegexOptions.IgnoreCase );

            string result = regex.Replace( input, match => ( (char) int.Parse( match.Groups[1].Value,
                             NumberStyles.HexNumber, CultureInfo.InvariantCulture ) ).ToString( CultureInfo.InvariantCulture ) );

            return result;
        }

        /// <summary>
        /// Every property is written under the keys that Load reads, so the output can be fed back
        /// to Load. Names are written in their already truncated form, and gender is written as its
        /// integer value.
        /// </summary>
        public JSONObject ToJSON() {
            JSONObject obj = new JSONObject();
            obj.Add( "id", ID );
            obj.Add( "name", Name );
            obj.Add( "shortName", ShortName );
            obj.Add( "gender", (int) Gender );
            obj.Add( "age", Age );
            obj.Add( "picture", Picture.ToJSON() );

            return obj;
        }

        public override string ToString() {
            return ToJSON().ToString();
        }

        /// <summary>
        ///     Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode" /> is suitable for use
        ///     in hashing algorithms and data structures, such as a hash table.
        /// </summary>
        /// <returns>
        ///     A hash code for the current <see cref="T:System.Object" />.
        /// </returns>
        public override int GetHashCode() {
            // This mixes the same fields that Equals compares, multiplying by 397 before each XOR
            // so that field order affects the result. A null string or a null picture counts as 0.
            var _hash = ( Name == null ? 0 : Name.GetHashCode() );
            _hash = ( _hash * 397 ) ^ ( ShortName == null ? 0 : ShortName.GetHashCode() );
            _hash = ( _hash * 397 ) ^ ( ID == null ? 0 : ID.GetHashCode() );
            _hash = ( _hash * 397 ) ^ Age;
            _hash = ( _hash * 397 ) ^ (int) Gender;
            _hash = ( _hash * 397 ) ^ ( Picture == null ? 0 : Picture.GetHashCode() );

            return _hash;
        }

        /// <summary>
        ///     Determines whether the specified <see cref="T:System.Object" /> is equal to the current
        ///     <see cref="T:System.Object" />.
        /// </summary>
        /// <returns>
        ///     true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        public override bool Equals( object obj ) {
            var other = obj as UserInfo;

            if ( other == null ) {
                return false;
            }

            return Equals( other );
        }

        /// <summary>
        /// The two-argument Equals call is object.Equals, which also handles a null picture on
        /// either side.
        /// </summary>
        protected bool Equals( UserInfo other ) {
            return String.Equals( Name, other.Name ) && String.Equals( ShortName, other.ShortName ) && String.Equals( ID, other.ID ) &&
                   Age == other.Age && Gender == other.Gender && Equals( Picture, other.Picture );
        }

        /// <summary>
        ///     Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        ///     A new object that is a copy of this instance.
        /// </returns>
        public UserInfo Clone() {
            // Values are copied through the protected setters, so the length caps run again but
            // leave already capped names unchanged. The picture is duplicated with its own Clone
            // rather than shared.
            UserInfo info = new UserInfo();
            info.Age = Age;
            info.Gender = Gender;
            info.ID = ID;
            info.Name = Name;
            info.ShortName = ShortName;
            info.Picture = Picture.Clone();

            return info;
        }

        /// <summary>
        /// maxLength includes the three dots, so the kept prefix is maxLength - 3 characters long.
        /// </summary>
        private string CheckStringLength( string targetString, int maxLength ) {
            if ( targetString.Length > maxLength ) {
                return string.Format( "{0}{1}", targetString.Substring( 0, ( maxLength - 3 ) ), "..." );
            }

            return targetString;
        }
    }
}
