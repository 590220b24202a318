/*
 * Adds no members, so a user request carries only what AuthorizedRequestModel supplies.
 */
using Newtonsoft.Json;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Request;
using CalveVel.Helpers.XSF.Engine.Requests;

namespace CalveVel.Helpers.XSF.ClientModules.User
{
    public class UserRequestModel : AuthorizedRequestModel
    {
        
    }
}
