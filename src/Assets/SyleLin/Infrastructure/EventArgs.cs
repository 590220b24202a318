/*
 * Carries one value of type T, set only at construction.
 */
using System;

namespace Assets.SyleLin.Infrastructure
{
	public class EventArgs<T> : EventArgs
	{
		public EventArgs(T value)
		{
			Value = value;
		}

		public T Value { get; private set; }
	}
}
