/*
 * Stores one event parameter as a key and a string, converting the value when it is assigned, so
 * Unity serialization only ever sees two strings. Serialize turns null into an empty string, keeps
 * strings as they are, and writes enums by name. It renders arrays and other sequences recursively
 * as bracketed lists separated by a comma and a space, so new[]{1, 2, 3} becomes "[1, 2, 3]".
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

namespace Assets.SyleLin.Infrastructure
{
    [Serializable]
    public class UMDEventParameter
    {
        [SerializeField]
        string _key;
        [SerializeField]
        string _value;

        public UMDEventParameter(string key, object value) { Key = key; Value = value; }

        public string Key { get => _key; private set => _key = value; }
        /// <summary>
        /// The getter returns the stored string, not the object passed in; for example, assigning 3
        /// reads back as "3".
        /// </summary>
        public object Value { get => _value; private set => _value = Serialize(value); }

        public void UpdateValue(object newValue) { Value = newValue; }

        string Serialize(object value)
		{
			StringBuilder sb = new StringBuilder();
			if (value == null)
			{
				return String.Empty;
			}
		
			// Must stay before the IEnumerable check, because string is enumerable and would
			// otherwise come out as a list of characters.
			if (value is String value1)
			{
				return value1;
			}

			if (value is Enum e)
			{
				string enumString = Convert.ToString(e);
				sb.Append(enumString);
				return sb.ToString();
			}

			if (value is Array ar)
			{
				sb.Append("[");
				for (int i = 0; i < ar.Length; i++)
				{
					object element = ar.GetValue(i);
					string s = Serialize(element);
					sb.Append(s);
					if (i < ar.Length - 1)
					{
						sb.Append("\x002c ");
					}
				}
				sb.Append("]");
				return sb.ToString();
			}

			// The sequence is walked once, so its enumerator need not support Reset.
			if (value is IEnumerable ie)
			{
				sb.Append("[");
				IEnumerator enumerator = ie.GetEnumerator();
				int j = 0;
				while (enumerator.MoveNext())
				{
					if (j > 0)
					{
						sb.Append("\x002c ");
					}
					object element = enumerator.Current;
					string s = Serialize(element);
					sb.Append(s);
					j += 1;
				}
				sb.Append("]");
				return sb.ToString();
			}
		  
			var valueString = Convert.ToString(value);
			sb.Append(valueString);
			return sb.ToString();
		}
    }
}
