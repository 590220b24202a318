namespace BubbleBirds5.ServerConfig.Logic
{
    /// <summary>
    /// Config values received from the server, kept between launches.
    /// </summary>
    public interface IServerConfigManager
    {
        string DateLastSynch { get; }

        bool IsExistParams { get; }

        bool Contain(string key);

        string GetString(string key);

        int GetInt(string key);

        bool GetBool(string key);

        void UpdateFromServer();
    }
}
