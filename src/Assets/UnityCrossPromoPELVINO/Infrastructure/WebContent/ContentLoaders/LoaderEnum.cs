/*
 * Loader kinds: Undefined, Single or Multiple.
 */
namespace Assets.UnityCrossPromoPELVINO.Infrastructure.WebContent.ContentLoaders
{
    public enum LoaderEnum
    {
        Undefined,
        Single,
        Multiple
    }
}
