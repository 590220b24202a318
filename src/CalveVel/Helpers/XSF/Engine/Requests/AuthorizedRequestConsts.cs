/*
 * POST parameter names written by AuthorizedRequestModel.
 */
namespace CalveVel.Helpers.XSF.Engine.Requests
{
	public class AuthorizedRequestConsts
	{
		public const string TOKEN_KEY = "token";
		public const string UID_KEY = "uid";
		public const string ANON_KEY = "_anonymous";
	}
}
