/*
 * Binds the payable request and response models to the "payable" protocol name. All other
 * behaviour comes from XsfModule.
 */
using Melteria.XsfClient.Dependencies;

namespace Melteria.XsfClient.Modules.Payable
{
    public class PayableModule : XsfModule<PayableRequestModel, PayableResponseModel>
    {
        public PayableModule(IModuleDependencies dependencies)
            : base(dependencies)
        {
        }

        protected override string Protocol => "payable";
    }
}
