using System.Collections.Generic;
using Melteria.XsfClient.Modules.Profile;

namespace Melteria.XsfClient.Modules.ProfileItem
{
    /// <summary>
    /// The same op_list as a profile request, sent to the items protocol.
    /// </summary>
    public class ProfileItemRequestModel : ProfileRequestModel
    {
        public ProfileItemRequestModel(IEnumerable<OperationData> operations) : base(operations)
        {
        }
    }
}
