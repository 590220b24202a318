/*
 * Contract for a module that sends one kind of request model and returns a typed answer. The
 * onError callback is optional and defaults to null.
 */
using System;
using Melteria.XsfClient.Models.Request;
using Melteria.XsfClient.Models.Response.Error;

namespace Melteria.XsfClient.Modules
{
    /// <summary>
    /// The in modifier makes the module contravariant: a module built for a base request model can
    /// stand where one for a derived model is expected.
    /// </summary>
    public interface IXsfModule<in TRequestModel, TResponseModel> where TRequestModel : RequestModel
    {
        void SendRequest(TRequestModel model, Action<TResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError = null);
    }
}
