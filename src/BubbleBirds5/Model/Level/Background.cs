/*
 * Names a level background and its image file, and converts it to and from a one-entry JSON object
 * of the form {name: fileName}. Equality and hashing both use Name and FileName, so two instances
 * holding the same pair compare equal and hash alike.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace BubbleBirds5.Model.Level
{
    public class Background
    {

        public Background(string name, string fileName)
        {
            Name = name;
            FileName = fileName;
        }

        /// <summary>
        /// This leaves FileName null, and it is the constructor Level uses to build its background
        /// from a location name.
        /// </summary>
        public Background( string levelBackgroundName )
        {
            Name = levelBackgroundName;
        }

        public string Name { get; set; }
        public string FileName { get; set; }

        /************************************************************************************/

        public static Background Parse(string str)
        {
            return Parse( JSONObject.Parse( str ) );
        }

        public static Background Parse(JSONObject obj)
        {
            Background background = null;
            // { name : filename }
            foreach ( KeyValuePair<string, JSONValue> pair in obj )
            {
                // Each pair overwrites the previous result, so the last entry wins, and an empty
                // object returns null.
                background = new Background(pair.Key, pair.Value.Str);
            }
            return background;
        }

        public override string ToString()
        {
            return ToJSON().ToString();
        }

        public JSONObject ToJSON()
        {
            JSONObject obj = new JSONObject {{Name, FileName}};
            return obj;
        }

        public override bool Equals( object obj )
        {
            Background background = obj as Background;
            if ( background == null )
            {
                return false;
            }
            return Equals( background );
        }

        protected bool Equals( Background other )
        {
            return String.Equals( Name, other.Name ) && String.Equals( FileName, other.FileName );
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null name or file hashes as 0, and unchecked lets the multiply by 397 wrap
                // instead of throwing on overflow.
                return ( ( Name != null ? Name.GetHashCode() : 0 ) * 397 ) ^ ( FileName != null ? FileName.GetHashCode() : 0 );
            }
        }
    }

}
