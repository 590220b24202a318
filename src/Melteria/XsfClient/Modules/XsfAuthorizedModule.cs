using System.Collections.Generic;
using Melteria.XsfClient.Consts;
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Models.Request;
using Melteria.XsfClient.Models.Response;

namespace Melteria.XsfClient.Modules
{
    /// <summary>
    /// A JSON module that sends the stored session cookie; with no session the request goes
    /// without it and the server answers with its own code.
    /// </summary>
    public abstract class XsfAuthorizedModule<TRequestModel, TResponseModel> : XsfModule<TRequestModel, TResponseModel>
        where TRequestModel : RequestModel
        where TResponseModel : ResponseModel, new()
    {
        private readonly IAuthProvider _authProvider;

        protected XsfAuthorizedModule(IModuleDependencies dependencies, IAuthProvider authProvider) : base(dependencies)
        {
            _authProvider = authProvider;
        }

        protected override Dictionary<string, string> GetHeaders()
        {
            var headers = base.GetHeaders();
            var authData = _authProvider.AuthData;
            if (authData != null && !string.IsNullOrEmpty(authData.Cookie))
            {
                headers.Add(CommonStrings.COOKIE_KEY, authData.Cookie);
            }

            return headers;
        }
    }
}
