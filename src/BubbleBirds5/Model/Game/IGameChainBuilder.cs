/*
 * Declares a builder that takes the shared chain utilities and then builds a chain by int type.
 */
namespace BubbleBirds5.Model.Game
{
    public interface IGameChainBuilder
    {
        void Init(IGameChainUtils utilsReference);
        void BuildChain(int chainType);
    }
}
