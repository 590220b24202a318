/*
 * Adds nothing to AuthorizedRequestModel; its post parameters are the base ones, unchanged.
 */
using CalveVel.Helpers.XSF.Engine.Requests;

namespace CalveVel.Helpers.XSF.ClientModules.CheckToken
{
	public class CheckTokenRequestModel : AuthorizedRequestModel
	{
    }
}
