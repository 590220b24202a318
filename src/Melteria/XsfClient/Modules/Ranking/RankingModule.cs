/*
 * Sends ranking requests to the ranking protocol with the stored session cookie and parses each
 * reply into a RankingResponseModel.
 */
using Melteria.XsfClient.Dependencies;

namespace Melteria.XsfClient.Modules.Ranking
{
    /// <summary>
    /// Reads the score tables of levels.
    /// </summary>
    public class RankingModule : XsfAuthorizedModule<RankingRequestModel, RankingResponseModel>
    {
        public RankingModule(IModuleDependencies dependencies, IAuthProvider authProvider) : base(dependencies, authProvider)
        {
        }

        protected override string Protocol { get { return "ranking"; } }
    }
}
