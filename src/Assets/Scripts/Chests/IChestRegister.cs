/*
 * Declares registration of a chest by its string ID.
 */
namespace Assets.Scripts.Chests
{
    public interface IChestRegister
    {
        /// <param name="chestID">Id сундука</param>
        void RegisterChest(string chestID);
    }
}
