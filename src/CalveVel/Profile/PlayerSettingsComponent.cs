/*
 * Keeps a flat map of named player settings whose values are floats, bools, strings or enums, and
 * reports every add or change to two listeners: a plain property-changed event and a serializable
 * event carrying an Operation addressed as "settings.<name>". Init rebuilds entries from the
 * "settings" object of a profile JSON. ToJSON and SerializeObject write them back, keeping floats
 * and bools as typed JSON values and turning anything else into its ToString text. Clone and Merge
 * copy entries through the same add path, so they raise the same events as ordinary writes.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

namespace CalveVel.Profile
{
	public class PlayerSettingsComponent : ProfileComponentBase, ISerializableComponent
	{
		/// <summary>
		/// Values keep the runtime type they were stored with, and serialization branches on that
		/// type. An enum stored here is written as its ToString text, so it comes back from Init as
		/// a string.
		/// </summary>
		private Dictionary<string, object> _settings;
		public PlayerSettingsComponent()
		{
			_settings = new Dictionary<string, object>();
		}
	
		/// Events declaration
		private event Action<IProfileComponent, string, object> _propertyChanged;
		
		/// <summary>
		/// Raised with OperationType.AddProperty for a new name and SetValue for an existing one.
		/// The operation path is SerializableName, a dot, then the setting name, for example
		/// "settings.music".
		/// </summary>
		public event Action<ISerializableComponent, Operation> SerializablePropertyChanged;
		//End/////////////////////////////////////////////////////////////
		
		public override bool Serialize
		{
			get { return true; }
		}
		public string SerializableName
		{
			get { return "settings"; }
		}

		public object SerializeObject
		{
			get
			{
				var settingsObj = new JSONObject();
				foreach (var keyValuePair in _settings)
				{
					// Only float and bool are written as JSON-native values. Strings and enums
					// fall through to ToString.
					if (keyValuePair.Value is float)
					{
						settingsObj.Add(keyValuePair.Key, (float)keyValuePair.Value);
                    }
                    else if (keyValuePair.Value is bool)
                    {
                        settingsObj.Add(keyValuePair.Key, (bool)keyValuePair.Value);
                    }
                    else
                        settingsObj.Add(keyValuePair.Key, keyValuePair.Value.ToString());
				}
				return settingsObj;
			}
		}

		public void AddPlayerSettings(string name, bool value)
		{
			AddObjectPlayerSettings(name, value);
		}

		public void AddPlayerSettings(string name, float value)
		{
			AddObjectPlayerSettings(name, value);
		}

		public void AddPlayerSettings(string name, string value)
		{
			AddObjectPlayerSettings(name, value);
		}

        public void AddPlayerSettings(string name, Enum value)
        {
            AddObjectPlayerSettings(name, value);
        }

        /// <summary>
        /// Every AddPlayerSettings overload, Clone and Merge go through here. An existing name is
        /// overwritten and reported as SetValue; a new one is inserted and reported as AddProperty.
        /// Both events are raised after the dictionary already holds the new value.
        /// </summary>
        private void AddObjectPlayerSettings(string name, object value)
		{
			if (Contains(name))
			{
				_settings[name] = value;
				
				if(_propertyChanged != null)
				{
					_propertyChanged(this, name, value);
				}
				
				if(SerializablePropertyChanged != null)
				{
					SerializablePropertyChanged(this, new Operation(string.Format("{0}.{1}", SerializableName, name), value, OperationType.SetValue));
				}
			}
			else
			{
				_settings.Add(name, value);
				
				if(_propertyChanged != null)
				{
					_propertyChanged(this, name, value);
				}

				if (SerializablePropertyChanged != null)
				{
					SerializablePropertyChanged(this, new Operation(string.Format("{0}.{1}", SerializableName, name), value, OperationType.AddProperty));
				}
			}
		}
		
		public bool Contains(string name)
		{
			return _settings.ContainsKey(name);
		}

		public object GetPlayerSettings(string name)
		{
			if (Contains(name))
				return _settings[name];

			return null;
		}
		/// <summary>
		/// Unlike AddPlayerSettings, a name that is not yet present is ignored and no event fires.
		/// </summary>
		public void SetPlayerSettings(string name, object value)
		{
			if (Contains(name))
			{
				_settings[name] = value;
				
				if(_propertyChanged != null)
				{
					_propertyChanged(this, name, value);
				}
				
				if(SerializablePropertyChanged != null)
				{
					SerializablePropertyChanged(this, new Operation(string.Format("{0}.{1}", SerializableName, name), value, OperationType.SetValue));
				}
			}
		}
    

		/// <summary>
		/// JSON numbers are narrowed to float, so a stored double such as 0.1 comes back as the
		/// nearest float. Values of other JSON types, such as objects, arrays or null, are skipped.
		/// Because entries go through AddPlayerSettings, loading raises both events for each key,
		/// and keys already present are overwritten.
		/// </summary>
		public override void Init(JSONObject profileObj)
		{
			if(profileObj.ContainsKey(SerializableName))
			{
				JSONObject mess = profileObj.GetObject(SerializableName);
				foreach (var keyValuePair in mess)
				{
					switch (keyValuePair.Value.Type)
					{
						case JSONValueType.Number:
							{
								var val = (float)keyValuePair.Value.Number;
								AddPlayerSettings(keyValuePair.Key, val);
								break;
							}
						case JSONValueType.String:
							{
                                AddPlayerSettings(keyValuePair.Key, keyValuePair.Value.Str);
								break;
							}
						case JSONValueType.Boolean:
							{
								var val = keyValuePair.Value.Boolean;
								AddPlayerSettings(keyValuePair.Key, val);
								break;
							}
							
					}
				}
			}          
		}

		public override void ToJSON(JSONObject obj)
		{
			var settingsObj = new JSONObject();
			foreach (var keyValuePair in _settings)
			{
				if (keyValuePair.Value is float)
				{
					settingsObj.Add(keyValuePair.Key, (float)keyValuePair.Value);
                }
                else if (keyValuePair.Value is bool)
                {
                    settingsObj.Add(keyValuePair.Key, (bool)keyValuePair.Value);
                }
                else
                    settingsObj.Add(keyValuePair.Key, keyValuePair.Value.ToString());
			}
			obj.Add(SerializableName, settingsObj);
		}

		public override ProfileComponentBase Clone()
		{
			// The new instance has no subscribers yet, so the adds below raise no events anyone
			// receives.
			var newComponent = new PlayerSettingsComponent();
			foreach (var keyValuePair in _settings)
			{
				newComponent.AddObjectPlayerSettings(keyValuePair.Key, keyValuePair.Value);
			}
			return newComponent;
		}

		/// <summary>
		/// Keys missing here are added. Keys present in both take the other value only when force
		/// is true; otherwise the local value wins. Components of another type are ignored.
		/// </summary>
		public override void Merge(ProfileComponentBase other, bool force)
		{
			var otherSettings = other as PlayerSettingsComponent;
			if (otherSettings != null)
			{
				foreach (var keyValuePair in otherSettings._settings)
				{
					if (!Contains(keyValuePair.Key))
					{
						AddObjectPlayerSettings(keyValuePair.Key, keyValuePair.Value);
					}
					else if (force)
					{
						SetPlayerSettings(keyValuePair.Key, keyValuePair.Value);
					}
				}
			}
		}

		/// <summary>
		/// Removing first means that registering the same delegate twice still leaves a single
		/// subscription, so it is invoked once per change.
		/// </summary>
		public override void AddPropertyChangeAction(Action<IProfileComponent, string, object> action)
		{
			_propertyChanged -= action;
			_propertyChanged += action;
		}

		public override void RemovePropertyChangeAction(Action<IProfileComponent, string, object> action)
		{
			_propertyChanged -= action;
		}
	}
}
