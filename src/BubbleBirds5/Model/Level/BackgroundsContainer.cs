/*
 * Holds an ordered list of Background entries, built empty, from a fixed set of six defaults, or
 * from JSON of the form {"Items": [{name: file}, ...]}. ToJSON writes the same Items shape, each
 * entry through Background.ToJSON, so Parse can read its output back. The constructor is private,
 * so instances come only from Empty, Default or Parse.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace BubbleBirds5.Model.Level
{
    public class BackgroundsContainer
    {
        private List<Background> _backgrounds;
        private BackgroundsContainer()
        {
            _backgrounds = new List<Background>();
        }

        /// <summary>
        /// Each access returns a new instance, so callers never share one list.
        /// </summary>
        public static BackgroundsContainer Empty
        {
            get
            {
                return new BackgroundsContainer();
            }
        }

        public static BackgroundsContainer Default
        {
            get
            {
                BackgroundsContainer container = new BackgroundsContainer();
                container._backgrounds.Add(new Background("Background 1", "background 1.jpg"));
                container._backgrounds.Add(new Background("Background 2", "background 2.jpg"));
                container._backgrounds.Add(new Background("Background 3", "background 3.jpg"));
                container._backgrounds.Add(new Background("Background 4", "background 4.jpg"));
                container._backgrounds.Add(new Background("Background 5", "background 5.jpg"));
                container._backgrounds.Add(new Background("Background 6", "background 6.jpg"));
                return container;
            }
        }
        /************************************************************************************/

        public static BackgroundsContainer Parse(string str)
        {
            return Parse( JSONObject.Parse( str ) );
        }

        public static BackgroundsContainer Parse(JSONObject obj)
        {
            BackgroundsContainer container = new BackgroundsContainer();

            // Items is required here. Each element must be a JSON object read by Background.Parse,
            // which yields null for an empty object, and that null is added to the list as it is.
            JSONArray items = obj.GetArray( "Items" );

            int count = items.Length;
            for ( int i = 0; i < count; ++i )
            {
                Background newBackground = Background.Parse( items[ i ].Obj );
                container._backgrounds.Add( newBackground );
            }
            return container;
        }

        /// <summary>
        /// Returns the internal list itself, not a copy.
        /// </summary>
        public IEnumerable<Background> GetBackgrounds()
        {
            return _backgrounds;
        }

        /// <summary>
        /// The name must match exactly and case-sensitively. The first match wins when names
        /// repeat, and null comes back when nothing matches.
        /// </summary>
        public Background GetBackground(string name)
        {
            return _backgrounds.Find( x => x.Name == name );
        }

        public string GetBackgroundFilePath( Background background )
        {
            return string.Empty;
        }

        public override string ToString()
        {
            return ToJSON().ToString();
        }

        public JSONObject ToJSON()
        {
            JSONObject obj = new JSONObject();

            JSONArray items = new JSONArray();

            int count = _backgrounds.Count;
            for ( int i = 0; i < count; ++i )
            {
                items.Add( _backgrounds[ i ].ToJSON() );
            }

            obj.Add( "Items", items );

            return obj;
        }
    }

}
