using Melteria.XsfClient.Dependencies;

namespace Melteria.XsfClient.Modules.Progress
{
    /// <summary>
    /// Asks the server to compare profile values with given numbers.
    /// </summary>
    public class ProgressModule : XsfAuthorizedModule<ProgressRequestModel, ProgressResponseModel>
    {
        public ProgressModule(IModuleDependencies dependencies, IAuthProvider authProvider) : base(dependencies, authProvider)
        {
        }

        protected override string Protocol { get { return "progress"; } }
    }
}
