/*
 * Holds one UMD error text, exposed as a public static readonly field.
 */
namespace Assets.SyleLin.Infrastructure.Shared 
{ 
	public static class UMDErrorMessages
	{
		#region UMDConnector
		
		public static readonly string ErrorInitInstanceNotCalled = "UMD: it's required to call InitInstance first.";
		#endregion UMDConnector
	}
}
