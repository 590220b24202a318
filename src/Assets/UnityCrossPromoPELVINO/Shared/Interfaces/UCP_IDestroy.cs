/*
 * Single Destroy call for objects that need explicit teardown.
 */
namespace Assets.UnityCrossPromoPELVINO.Shared.Interfaces
{
    public interface UCP_IDestroy
    {
        void Destroy();
    }
}
