/*
 * Turns a response, given as raw text, as a parsed JSONObject and as its headers, into a typed
 * model. The out modifier makes the parser covariant in that model.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Extensions.JSONObject;

namespace Melteria.XsfClient.Models.Parsers
{
    public interface IResponseParser<out TResponseModel>
    {
        TResponseModel Parse(string raw, JSONObject json, IDictionary<string, string> responseHeaders);
    }
}
