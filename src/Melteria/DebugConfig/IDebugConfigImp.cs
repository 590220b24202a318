/*
 * Declares a string-keyed debug config. It is initialized from a path, optionally with JSON text
 * or with Hashtable or dictionary defaults. Values are read through the object indexer or the
 * typed Get. Update takes a server and a device string and reports through a bool callback, and
 * Updated is a separate event for listeners.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Melteria.DebugConfig
{
    /// <summary>
	/// Можно инициализировать с json с начала.
    /// </summary>
	public interface IDebugConfigImp {
		event Action Updated;
		IEnumerable<String> Keys { get; }
        void Initialize(string path);
        void Initialize(string path, string json);
		void Initialize(string path, Hashtable dflt);
		void Initialize(string path, Dictionary<string, object> dflt);		
		
        //just for case
		object this[string key] { get; }

		/// <summary>
		/// Typed read of a key, whereas the indexer returns the raw object.
		/// </summary>
		T Get<T>(string key);

		void Update(string server, string device, Action<bool> callback);
    }
}
