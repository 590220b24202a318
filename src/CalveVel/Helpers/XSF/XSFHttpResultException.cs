/*
 * Exception that keeps an XSFHttpResultExceptionType beside its message; XSFHttpManager reports
 * every error with the HttpException type.
 */
using System;

namespace CalveVel.Helpers.XSF
{
	public class XSFHttpResultException : Exception
	{
		public enum XSFHttpResultExceptionType
		{	
			HttpException = 0,
			TimeoutException = 1,
			NoNetwork = 2,
			UserCancel = 3
		}

		public XSFHttpResultExceptionType Type
		{
			get;
            internal set;
		}

		public XSFHttpResultException (XSFHttpResultExceptionType type, string message) : base (message)
		{
			Type = type;
		}
	}
}
