/*
 * Attribute holding one name string, set by its constructor and changeable later through Name.
 */
using System;

namespace BubbleBirds5.Model.Attribures
{
	public class EditorNameAttribute : Attribute
	{
		private string _name;
		
		public EditorNameAttribute(string name)
		{
			Name = name;
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
	}
}
