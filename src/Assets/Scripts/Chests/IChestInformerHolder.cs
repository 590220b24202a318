using Assets.Scripts.Chests.Interfaces;

namespace Assets.Scripts.Chests
{
    /// <summary>
    /// Looks up read-only chest data by id, without giving control over the chest.
    /// </summary>
    public interface IChestInformerHolder
    {
        /// <param name="chestID">Id сундука</param>
        /// <returns>вернет null если такого сундука нет</returns>
        IChestInformer GetChestInformer(string chestID);
    }
}
