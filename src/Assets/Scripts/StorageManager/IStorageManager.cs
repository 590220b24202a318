/*
 * Loads static data by file name or all at once, and saves, loads and checks a state file in a
 * persistent folder. Both type parameters must be classes.
 */
using System.Collections.Generic;

namespace Assets.Scripts.StorageManager
{
    public interface IStorageManager<TStaticData, TState>
        where TStaticData : class
        where TState : class
    {
        string GetPersistantStateFolder();

        bool IsStateFileExist();
        TStaticData LoadStaticData(string fileName);
        void SaveStateToFile(TState state);
        TState LoadStateFromFile();
        List<TStaticData> LoadAllStaticDatas();
    }
}
