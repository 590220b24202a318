/*
 * Carries the login token and the user's analytics identifiers, and hands them to the request
 * pipeline as four named post parameters.
 */
using System.Collections.Generic;
using Melteria.XsfClient.Models.Request;

namespace Melteria.XsfClient.Modules.Authorization
{
    public class AuthorizationRequestModel : RequestModel
    {
        private readonly string _token;
        private readonly string _infinarioId;
        private readonly string _analyticId;
        private readonly string _platform;

        public AuthorizationRequestModel(string token, string infinarioId, string analyticId, string platform)
        {
            _token = token;
            _infinarioId = infinarioId;
            _analyticId = analyticId;
            _platform = platform;
        }

        /// <summary>
        /// Keys are fixed names on the wire. The token holds the Facebook token or the device id,
        /// depending on which XsfServer method built the model. A null argument still becomes an
        /// entry, with a null value.
        /// </summary>
        public override IDictionary<string, string> GetPostParameters() {
            var parameters = new Dictionary<string, string> {
                { "token", _token },
                { "infinario_user_id", _infinarioId },
                { "analytics_user_id", _analyticId },
                { "platform", _platform }
            };
            return parameters;
        }
    }
}
