/*
 * Attribute that stores one name string in Value, which stays settable afterwards.
 */
using System;

namespace Assets.SyleLin.Interfaces.StandartEvents
{
	public class UMDOriginalName : Attribute
	{
	    public UMDOriginalName(string name)
	    {
	        Value = name;
	    }

	    public string Value { get; set; }
	}
}
