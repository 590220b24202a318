/*
 * Sends profile requests under the "profile" protocol through the authorized module base, which
 * receives the auth provider. The response type comes from another namespace through the alias.
 */
using Melteria.XsfClient.Dependencies;
using ProfileResponseModel = Calvevel.Xsf.ClientModules.Profile.ProfileResponseModel;

namespace Melteria.XsfClient.Modules.Profile
{
    public class ProfileModule : XsfAuthorizedModule<ProfileRequestModel, ProfileResponseModel>
    {
        public ProfileModule(IModuleDependencies dependencies, IAuthProvider authProvider) : base(dependencies, authProvider)
        {
        }

        protected override string Protocol { get { return "profile"; } }
    }
}
