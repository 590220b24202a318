/*
 * Shared base for the authorization modules. It wires an AuthResponseParser into the base module
 * and takes the response code from the reply's "rc" field, so subclasses only choose a protocol
 * path.
 */
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Models.Parsers;
using Melteria.XsfClient.Extensions.JSONObject;

namespace Melteria.XsfClient.Modules.Authorization
{
    public abstract class AuthorizationModule : XsfBaseModule<AuthorizationRequestModel, AuthorizationResponseModel>
    {
        protected AuthorizationModule(IModuleDependencies dependencies)
			: base(dependencies, new AuthResponseParser())
        {
        }

        protected override int GetResponseCode(JSONObject obj)
        {
            base.GetResponseCode(obj);

            // -1 is the fallback result; the callback given to GetField sets rc back to it, so a
            // reply without a usable "rc" yields -1.
            var rc = -1;
            obj.GetField(ref rc, "rc", x => rc = -1);
            return rc;
        }
    }
}
