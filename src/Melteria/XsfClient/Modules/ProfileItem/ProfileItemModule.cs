using Melteria.XsfClient.Dependencies;

namespace Melteria.XsfClient.Modules.ProfileItem
{
    /// <summary>
    /// The profile items, kept by the server apart from the profile; needs authorization like the
    /// profile.
    /// </summary>
    public class ProfileItemModule : XsfAuthorizedModule<ProfileItemRequestModel, ProfileItemResponseModel>
    {
        public ProfileItemModule(IModuleDependencies dependencies, IAuthProvider authProvider) : base(dependencies, authProvider)
        {
        }

        protected override string Protocol { get { return "items"; } }
    }
}
