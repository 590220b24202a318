/*
 * Path builder modes: Undefined, Clear or Create.
 */
namespace Assets.UnityCrossPromoPELVINO.Infrastructure.WebContent.WebContentInfrastructure.PathBuilders
{
    public enum ClearCreateMode
    {
        Undefined,
        Clear,
        Create
    }
}
