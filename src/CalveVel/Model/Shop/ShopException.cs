/*
 * Exception that carries a ShopExceptionType, readable through Type.
 */
using System;

namespace CalveVel.Model.Shop
{
	public class ShopException : Exception
	{
		public ShopException(ShopExceptionType type)
		{
			Type = type;
		}

		public ShopExceptionType Type { get; private set; }
	}
}
