/*
 * Binds the images request and response models to the shared module base and sends them under the
 * "ask" protocol.
 */
using Melteria.XsfClient.Dependencies;

namespace Melteria.XsfClient.Modules.Images
{
    public class ImagesModule : XsfModule<ImagesRequestModel, ImagesResponseModel>
    {
        public ImagesModule(IModuleDependencies dependencies) : base(dependencies)
        {
        }

        protected override string Protocol
        {
            get { return "ask"; }
        }
    }
}
