/*
 * Declares a processor that runs chains by int type, optionally as a new pack, and reports
 * per-pack counts.
 */
namespace BubbleBirds5.Model.Game
{
    public interface IGameChainProcessor
    {
        void Init(IGameChainUtils utilsReference);
        void ProcessGameChain(int chainType, bool newChainsPack);
        bool CheckLastAction(int packId, int chainType);
        int GetChainCount(int packId, int chainType);
    }
}
