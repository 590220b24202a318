/*
 * Builds an authorization response from the parsed JSON and raw text. It then takes the session id
 * from the SET-COOKIE header, keeping only the part before the first semicolon.
 */
using System;
using System.Collections.Generic;
using Melteria.XsfClient.Exceptions;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Modules.Authorization;

namespace Melteria.XsfClient.Models.Parsers
{
    public class AuthResponseParser : IResponseParser<AuthorizationResponseModel>
    {
        public AuthorizationResponseModel Parse(string raw, JSONObject json, IDictionary<string, string> responseHeaders)
        {
            var responseModel = new AuthorizationResponseModel();
            responseModel.FromJson(json);
            responseModel.InitText(raw);
            // Without the cookie header there is no session id, so the whole response is rejected
            // as unparsable.
            if (!responseHeaders.ContainsKey("SET-COOKIE"))
            {
                throw new ResponseParsingException("AuthorizationResponseModel");
            }
                        
            string sid = responseHeaders["SET-COOKIE"];
            int semicolon = sid.IndexOf(";", StringComparison.Ordinal);
            // For example, "sid=abc; path=/" becomes "sid=abc". With no semicolon, or with one at
            // index 0, the full header value is kept.
            if (semicolon > 0)
            {
                sid = sid.Substring(0, semicolon);
            }
                        
            responseModel.SID = sid;
            return responseModel;
        }
    }
}
