/*
 * Request methods a request model can declare: Post or Get.
 */
namespace Melteria.XsfClient
{
    public enum XsfRequestType
    {
        Post,
        Get
    }
}
