/*
 * Plain XSF module that sends data-loading requests on the "ask" protocol and yields the list of
 * files to fetch.
 */
using Melteria.XsfClient.Dependencies;

namespace Melteria.XsfClient.Modules.DataLoading
{
    public class DataLoadingModule : XsfModule<DataLoadingRequestModel, DataLoadingResponseModel> 
    {
        public DataLoadingModule(IModuleDependencies dependencies) : base(dependencies)
        {
        }

        protected override string Protocol
        {
            get { return "ask"; }
        }
    }
}
