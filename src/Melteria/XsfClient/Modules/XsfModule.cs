using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Models.Parsers;
using Melteria.XsfClient.Models.Request;
using Melteria.XsfClient.Models.Response;

namespace Melteria.XsfClient.Modules
{
    /// <summary>
    /// A module whose reply body is parsed as JSON into TResponseModel.
    /// </summary>
    public abstract class XsfModule<TRequestModel, TResponseModel> : XsfBaseModule<TRequestModel, TResponseModel>
        where TRequestModel : RequestModel
        where TResponseModel : ResponseModel, new()
    {
        protected XsfModule(IModuleDependencies dependencies) : base(dependencies, new JsonResponseParser<TResponseModel>())
        {
        }
    }
}
