/*
 * Exception that keeps a BillingExceptionType beside its message so callers can branch on the kind
 * of billing failure; only this assembly can change Type.
 */
using System;

namespace CalveVel.Helpers.XSF
{
	public class BillingException : Exception
	{
		public enum BillingExceptionType
		{	
			NotSupportedException = 0,

			PurchaseException = 1,
			
			RestoreException = 2,

			RequestException = 3,

			NoNetwork = 4,

			UserCancel = 5
		}
		
		public BillingExceptionType Type
		{
			get;
            internal set;
		}
		
		public BillingException (BillingExceptionType type, string message) : base (message)
		{
			Type = type;
		}
	}
}
