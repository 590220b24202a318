/*
 * Sends level sync requests under the "ask_and_compare" protocol and adds fixed identity, platform
 * and version fields to every request's post parameters.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Dependencies;

namespace Melteria.XsfClient.Modules.LevelsSync
{
    public class LevelsSyncModule : XsfModule<LevelsSyncRequestModel,LevelsSyncResponseModel>
    {
        protected override string Protocol { get { return "ask_and_compare"; } }

        private readonly string _infinarioId;
        private readonly string _analyticId;
        private readonly string _platform;
        private readonly string _version;

        public LevelsSyncModule(IModuleDependencies dependencies, string infinarioId, string analyticId, string platform, string version) : base(dependencies)
        {
            _infinarioId = infinarioId;
            _analyticId = analyticId;
            _platform = platform;
            _version = version;
        }

        protected override IDictionary<string, string> GetPostParameters(LevelsSyncRequestModel model)
        {
            // The base class builds the parameters first, and these entries are added on top for
            // every request.
            var parameters = base.GetPostParameters(model);
            parameters.Add(Strings.INFINARIO_ID_KEY, _infinarioId);
            parameters.Add(Strings.ANALYTIC_ID_KEY, _analyticId);
            parameters.Add(Strings.PLATFORM_KEY, _platform);
            // The analytics id is sent a second time under the "uid" key.
            parameters.Add(Strings.UID, _analyticId);
            parameters.Add(Strings.VERSION, _version);
            return parameters;
        }
    }
}
