/*
 * Binds the "user" protocol to a module that sends authorized UserRequestModel requests and parses
 * replies into UserResponseModel. Both dependency sets go to CustomXsfModule.
 */
using Melteria.XsfClient.Dependencies;
using Calvevel.Xsf.Model;
using CalveVel.Helpers.XSF.Engine.Requests;
using CalveVel.Helpers.XSF.ClientModules.Validation;

namespace CalveVel.Helpers.XSF.ClientModules.User
{
    public class UserModule : CustomXsfModule<UserRequestModel, Calvevel.Xsf.ClientModules.User.UserResponseModel>
    {
        protected override string Protocol { get { return "user"; } }
        
        public UserModule(IModuleDependencies dependencies, IXsfEditableDependencies xsfDependencies) : base(dependencies, xsfDependencies)
        {
           
        }
    }
}
