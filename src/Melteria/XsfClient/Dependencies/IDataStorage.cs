/*
 * A key-value store of strings, used through one load call and one save call.
 */
namespace Melteria.XsfClient.Dependencies
{
    public interface IDataStorage
    {
        string Load(string key);

        void Save(string key, string value);
    }
}
