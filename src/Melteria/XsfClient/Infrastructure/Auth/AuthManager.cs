/*
 * Holds the current session in memory and mirrors it to the data storage as JSON under one key.
 * Load rebuilds it from storage, SaveAuth replaces it and persists it, and Clear drops it.
 * IsAuthorized is true only when a session exists, its type is not None and its cookie is
 * non-empty.
 */
using Melteria.XsfClient.Consts;
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Infrastructure.Logging;
using Melteria.XsfClient.Modules.Authorization;

namespace Melteria.XsfClient.Infrastructure.Auth
{
    /// <summary>
    /// Keeps the session in the data storage as the JSON of AuthorizedData under one key.
    /// </summary>
    public class AuthManager : IAuthManager
    {
        private const string AUTH_DATA_KEY = "xsf_auth_data";

        private readonly IDataStorage _dataStorage;
        private readonly ILogger _logger;

        public AuthManager(IDataStorage dataStorage, ILogger logger)
        {
            _dataStorage = dataStorage;
            _logger = logger;
        }

        public AuthorizedData AuthData { get; private set; }

        public bool IsAuthorized
        {
            get { return AuthData != null && AuthData.Type != AuthType.None && !string.IsNullOrEmpty(AuthData.Cookie); }
        }

        public void Load()
        {
            var saved = _dataStorage.Load(AUTH_DATA_KEY);
            // An empty or missing saved value leaves AuthData null, so IsAuthorized reads false
            // until SaveAuth is called.
            if (string.IsNullOrEmpty(saved))
            {
                AuthData = null;
                return;
            }

            var authData = new AuthorizedData();
            authData.InitFromJson(new JSONObject(saved));
            AuthData = authData;
            _logger.Log("Auth data loaded: " + AuthData.Type);
        }

        public void SaveAuth(string cookie, AuthType authType)
        {
            AuthData = new AuthorizedData(cookie, authType);
            _dataStorage.Save(AUTH_DATA_KEY, AuthData.ToJson().ToString());
        }

        public void Clear()
        {
            AuthData = null;
            // An empty string is stored instead of removing the key, and Load reads it back as no
            // session.
            _dataStorage.Save(AUTH_DATA_KEY, string.Empty);
        }
    }
}
