using Assets.Scripts.Chests.Interfaces;
using Assets.Scripts.Core.Interfaces;

namespace Assets.Scripts.Chests
{
    /// <summary>
    /// Single entry point for chests: registering, looking up, pausing and starting them, all keyed
    /// by chest id.
    /// </summary>
    public interface IChestManager : IApplicationPauseable, IChestRegister, IChestInformerHolder
    {
        /// <param name="chestID">Id сундука</param>
        /// <returns>вернет null если такого сундука нет</returns>
        IChestController GetChestController(string chestID);
        /// <summary>
        /// Returns the chest that is currently being processed.
        /// </summary>
        IChestController GetActiveChestController();

        /// <summary>
        /// Если StorageManager == null, то работаем без сохранения и StorageFile не существует
        /// </summary>
        bool IsChestStorageExist { get; }
        /// <summary>
        /// Must be called before the chest lookups are used.
        /// </summary>
        void Init();
    }
}
