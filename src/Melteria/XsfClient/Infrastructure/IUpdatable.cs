/*
 * For objects that need an owner to call Update on them repeatedly.
 */
namespace Melteria.XsfClient.Infrastructure
{
    public interface IUpdatable
    {
        void Update();
    }
}
