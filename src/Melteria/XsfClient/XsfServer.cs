/*
 * Unity component that acts as the single entry point to the XSF backend. Init builds the shared
 * request factory, request storage, auth manager and content downloader. It then finds every
 * initializer marked ModuleInitializer by reflection and runs it, creating the module for each
 * feature. Each public Run method throws NotInitializedException until Init has finished; after
 * that it builds or forwards a request model and hands it to its module with the caller's
 * callbacks. Authorization runs also save the returned session id and AuthType in the auth
 * manager, which the authorized modules receive. Once Init has run, Update ticks the request
 * storage every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Melteria.XsfClient.Consts;
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Engine.RequestFactory;
using Melteria.XsfClient.Engine.RequestsStorage;
using Melteria.XsfClient.Exceptions;
using Melteria.XsfClient.Infrastructure;
using Melteria.XsfClient.Infrastructure.Async;
using Melteria.XsfClient.Infrastructure.Auth;
using Melteria.XsfClient.Infrastructure.Loaders;
using Melteria.XsfClient.Infrastructure.Logging;
using Melteria.XsfClient.Modules;
using Melteria.XsfClient.Modules.AppVersion;
using Melteria.XsfClient.Modules.Authorization;
using Melteria.XsfClient.Modules.DataLoading;
using Melteria.XsfClient.Modules.Exchange;
using Melteria.XsfClient.Modules.Images;
using Melteria.XsfClient.Modules.InApp;
using Melteria.XsfClient.Modules.LevelsSync;
using Melteria.XsfClient.Modules.Profile;
using Melteria.XsfClient.Modules.ProfileItem;
using Melteria.XsfClient.Modules.Progress;
using Melteria.XsfClient.Modules.Ranking;
using Melteria.XsfClient.Modules.Time;
using CalveVel.Helpers.XSF.ClientModules.Time;
using ProfileResponseModel = Calvevel.Xsf.ClientModules.Profile.ProfileResponseModel;
using Melteria.XsfClient.Extensions.JSONObject;
using Melteria.XsfClient.Models.Response.Error;
using ILogger = Melteria.XsfClient.Infrastructure.Logging.ILogger;

namespace Melteria.XsfClient
{
    public class XsfServer:MonoBehaviour,IXsfServer
    {
        #region fields

        /// <summary>
        /// Each module field is assigned by its ModuleInitializer method during Init and is null
        /// before that. The _initialized checks in the Run methods guard against using a null
        /// field.
        /// </summary>
        private IXsfModule<AppVersionRequestModel, AppVersionResponseModel> _appVersionModule;
        private IXsfModule<AuthorizationRequestModel, AuthorizationResponseModel> _anonymousAuthModule;
        private IXsfModule<AuthorizationRequestModel, AuthorizationResponseModel> _fbAuthModule;
        /// <summary>
        /// The data path and the levels path each wrap a list-fetching module inside a downloader,
        /// so both deliver DataDownloadedResponseModel instead of the inner reply type.
        /// </summary>
        private IXsfModule<DataLoadingRequestModel, DataDownloadedResponseModel> _dataDownloadingModule;
        private IXsfModule<ExchangeBaseRequestModel, ExchangeResponseModel> _exchangeModule;
        private IXsfModule<ImagesRequestModel, ImagesResponseModel> _imagesModule;
        private IXsfModule<InAppRequestModel, InAppResponseModel> _inAppModule;
        private IXsfModule<LevelsSyncRequestModel, DataDownloadedResponseModel> _levelsDownloadingModule;
        private IXsfModule<ProfileRequestModel, ProfileResponseModel> _profileModule;
        private IXsfModule<ProfileItemRequestModel, ProfileItemResponseModel> _profileItemsModule;
        private IXsfModule<ProgressRequestModel, ProgressResponseModel> _progressModule;
        private IXsfModule<RankingRequestModel, RankingResponseModel> _rankingsModule;
        private IXsfModule<TimeRequestModel, TimeResponseModel> _timeModule;

        public const string VERSION = "1.0.0";

        /// <summary>
        /// Created in Init and loaded from DataStorage. It is also passed into the authorized
        /// modules, so it must exist before InitModules runs.
        /// </summary>
        private IAuthManager _authManager;
        private IXsfInteractionDependencies _dependencies;
        private IRequestFactory _xsfRequestsFactory;
        private IRequestStorage _requestsStorage;
        /// <summary>
        /// Objects ticked by Update every frame. Init fills it with only the request storage, and
        /// it stays null until then.
        /// </summary>
        private IList<IUpdatable> _updatables;

        private ILogger _logger;

        /// <summary>
        /// Copied from ServerUrl in Init and read by InitDataLoadingModule, so it must be set
        /// before InitModules runs.
        /// </summary>
        private string _staticHost;
        /// <summary>
        /// Set only at the end of Init. It guards every Run method and makes a second Init call
        /// return false.
        /// </summary>
        private bool _initialized;

        #endregion

        #region init

        /// <summary>
        /// Every initializer takes these same two parameters in this order, because InitModules
        /// invokes them all with one shared argument array.
        /// </summary>
        [ModuleInitializer]
        private void InitAppVersionModule(ModuleDependencies moduleDependencies, IContentDownloader contentDownloader)
        {
            _appVersionModule = new AppVersionModule(moduleDependencies);
			moduleDependencies.Logger.Log("AppVersionModule inited");
        }

        public void RunAppVersionRequest(AppVersionRequestModel model, Action<AppVersionResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError)
        {
            // Module fields are null until Init completes, so this guard turns an early call into
            // NotInitializedException instead of a NullReferenceException.
            if (!_initialized)
            {
                throw new NotInitializedException();
            }

			_appVersionModule.SendRequest(model, onSuccess, onError);
        }

        [ModuleInitializer]
        private void InitAuthorizationModules(ModuleDependencies moduleDependencies, IContentDownloader contentDownloader)
        {
            _anonymousAuthModule = new AnonymousAuthorizationModule(moduleDependencies);
            _fbAuthModule = new FacebookAuthorizationModule(moduleDependencies);
			moduleDependencies.Logger.Log("AuthorizationModules inited");
        }

        public void RunFacebookAuthRequest(Action<AuthorizationResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError)
        {
            if (!_initialized)
            {
                throw new NotInitializedException();
            }

            // The Facebook token from the interaction dependencies becomes the request token; the
            // anonymous path uses the device id in that slot instead.
            var authModel = new AuthorizationRequestModel(_dependencies.FacebookToken, _dependencies.InfinarioId, _dependencies.AnalyticId, _dependencies.Platform);
            RunAuthRequest(_fbAuthModule, AuthType.Facebook, authModel, onSuccess, onError);
        }

        public void RunAnonymousAuthRequest(Action<AuthorizationResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError)
        {
            if (!_initialized)
            {
                throw new NotInitializedException();
            }

            var authModel = new AuthorizationRequestModel(_dependencies.DeviceId, _dependencies.InfinarioId, _dependencies.AnalyticId, _dependencies.Platform);
            RunAuthRequest(_anonymousAuthModule, AuthType.Anonymous, authModel, onSuccess, onError);
        }

        /// <summary>
        /// Wraps the caller's success callback so that the SID and the chosen AuthType are saved
        /// before the caller sees the result. Errors go straight to onError and leave the saved
        /// authorization untouched.
        /// </summary>
        private void RunAuthRequest(IXsfModule<AuthorizationRequestModel, AuthorizationResponseModel> module,
            AuthType authType, AuthorizationRequestModel model, Action<AuthorizationResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError)
        {
            module.SendRequest(model, result =>
            {
                _authManager.SaveAuth(result.SID, authType);
                onSuccess.Invoke(result);
            }, onError);
        }

        /// <summary>
        /// Reads _staticHost, so Init must assign it first. The inner DataLoadingModule fetches the
        /// file list, and the outer module downloads each listed file from the static host.
        /// </summary>
        [ModuleInitializer]
        private void InitDataLoadingModule(ModuleDependencies moduleDependencies, IContentDownloader contentDownloader)
        {
            _dataDownloadingModule = new DataDownloadingModule(new DataLoadingModule(moduleDependencies), contentDownloader, _staticHost);
			moduleDependencies.Logger.Log("DataLoadingModule inited");
        }

        public void RunDownloadCustomFilesRequest(DataRequestModel model, Action<DataDownloadedResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError)
        {
            if (!_initialized)
            {
                throw new NotInitializedException();
            }

            // The caller's model is wrapped with the app name, which becomes the JSON key of the
            // request body.
            _dataDownloadingModule.SendRequest(new DataLoadingRequestModel(model, _dependencies.AppName), onSuccess, onError);
        }

        [ModuleInitializer]
        private void InitDummyModule(ModuleDependencies moduleDependencies, IContentDownloader contentDownloader)
        {
			moduleDependencies.Logger.Log("DummyModule inited");
        }

        [ModuleInitializer]
        private void InitExchangeModule(ModuleDependencies moduleDependencies, IContentDownloader contentDownloader)
        {
            _exchangeModule = new ExchangeModule(moduleDependencies, _authManager);
			moduleDependencies.Logger.Log("ExchangeModule inited");
        }

        public void RunExchangeRequest(ExchangeBaseRequestModel model, Action<ExchangeResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError)
        {
            if (!_initialized)
            {
                throw new NotInitializedException();
            }

			_exchangeModule.SendRequest(model, onSuccess, onError);
        }

        [ModuleInitializer]
        private void InitImagesModule(ModuleDependencies moduleDependencies, IContentDownloader contentDownloader)
        {
            _imagesModule = new ImagesModule(moduleDependencies);
			moduleDependencies.Logger.Log("ImagesModule inited");
        }

        public void RunImagesRequest(Action<ImagesResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError)
        {
            if (!_initialized)
            {
                throw new NotInitializedException();
            }

			// The request is built here from the app name, so the caller supplies only callbacks.
			_imagesModule.SendRequest(new ImagesRequestModel(_dependencies.AppName), onSuccess, onError);
        }

        [ModuleInitializer]
        private void InitInAppModule(ModuleDependencies moduleDependencies, IContentDownloader contentDownloader)
        {
            _inAppModule = new InAppModule(moduleDependencies);
			moduleDependencies.Logger.Log("InAppModule inited");
        }

        public void RunInAppsRequest(Action<InAppResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError)
        {
            if (!_initialized)
            {
                throw new NotInitializedException();
            }

            _inAppModule.SendRequest(new InAppRequestModel(_dependencies.AppName, _dependencies.Platform), onSuccess, onError);
        }

        [ModuleInitializer]
        private void InitLevelsSyncModule(ModuleDependencies moduleDependencies, IContentDownloader contentDownloader)
        {
            _levelsDownloadingModule = new LevelsDownloadingModule(new LevelsSyncModule(moduleDependencies,
                _dependencies.InfinarioId, _dependencies.AnalyticId, _dependencies.Platform, _dependencies.ServerVersion), contentDownloader);
			moduleDependencies.Logger.Log("LevelsSyncModule inited");
        }

        public void RunLevelSyncRequest(LevelsDataRequestModel model, Action<DataDownloadedResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError)
        {
            if (!_initialized)
            {
                throw new NotInitializedException();
            }

            // As with custom data, the caller's model is wrapped together with the app name.
            _levelsDownloadingModule.SendRequest(new LevelsSyncRequestModel(model, _dependencies.AppName), onSuccess, onError);
        }

        [ModuleInitializer]
        private void InitProfileModule(ModuleDependencies moduleDependencies, IContentDownloader contentDownloader)
        {
            _profileModule = new ProfileModule(moduleDependencies, _authManager);
			moduleDependencies.Logger.Log("ProfileItemModule inited");
        }

        public void RunProfileRequest(ProfileRequestModel model, Action<ProfileResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError)
        {
            if (!_initialized)
            {
                throw new NotInitializedException();
            }

			_profileModule.SendRequest(model, onSuccess, onError);
        }

        [ModuleInitializer]
        private void InitProfileItemModule(ModuleDependencies moduleDependencies, IContentDownloader contentDownloader)
        {
            _profileItemsModule = new ProfileItemModule(moduleDependencies, _authManager);
			moduleDependencies.Logger.Log("ProfileItemModule inited");
        }

        [ModuleInitializer]
        private void InitProgressModule(ModuleDependencies moduleDependencies, IContentDownloader contentDownloader)
        {
            _progressModule = new ProgressModule(moduleDependencies, _authManager);
			moduleDependencies.Logger.Log("ProgressModule inited");
        }

        public void RunProgressRequest(ProgressRequestModel model, Action<ProgressResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError)
        {
            if (!_initialized)
            {
                throw new NotInitializedException();
            }

			_progressModule.SendRequest(model, onSuccess, onError);
        }

        [ModuleInitializer]
        private void InitRankingModule(ModuleDependencies moduleDependencies, IContentDownloader contentDownloader)
        {
            _rankingsModule = new RankingModule(moduleDependencies, _authManager);
			moduleDependencies.Logger.Log("RankingModule inited");
        }

        public void RunRankingsRequest(RankingRequestModel model, Action<RankingResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError)
        {
            if (!_initialized)
            {
                throw new NotInitializedException();
            }

			_rankingsModule.SendRequest(model, onSuccess, onError);
        }

        [ModuleInitializer]
        private void InitTimeModule(ModuleDependencies moduleDependencies, IContentDownloader contentDownloader)
        {
            _timeModule = new TimeModule(moduleDependencies);
			moduleDependencies.Logger.Log("TimeModule inited");
        }

        public void RunTimeRequest(Action<TimeResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError)
        {
            if (!_initialized)
            {
                throw new NotInitializedException();
            }

            // TimeRequestModel takes no arguments, so this call needs nothing from the caller but
            // callbacks.
            _timeModule.SendRequest(new TimeRequestModel(), onSuccess, onError);
        }

        #endregion

        #region functions

        /// <summary>
        /// Reads the auth manager, which Init fills from stored data through Load. Calling this
        /// before Init dereferences a null manager.
        /// </summary>
        public bool IsAuthorized 
        {
            get { return _authManager.IsAuthorized; }
        }

        public AuthType AuthorizationType 
        {
            // Returns None both when nothing is saved (AuthData is null) and when the saved data
            // itself has type None.
            get { return _authManager.AuthData == null ? AuthType.None : _authManager.AuthData.Type; }
        }

        /// <summary>
        /// Only the saved authorization is cleared. _initialized stays true, so the Run methods
        /// keep working and a new auth request can follow.
        /// </summary>
        public void Logout() 
        {
            _authManager.Clear();
        }

        #endregion

        #region base

        /// <summary>
        /// Private marker attribute. InitModules finds the methods on this type that carry it, so a
        /// new feature module needs only a new private method with this attribute and the shared
        /// signature.
        /// </summary>
        private class ModuleInitializerAttribute : Attribute
        {
        }

        /// <summary>
        /// A repeat call returns false and changes nothing. A null logger is replaced by
        /// MockLogger, so _logger is never null after Init.
        /// </summary>
        public bool Init(IXsfInteractionDependencies dependencies, ILogger logger = null)
        {
            if (_initialized)
            {
                return false;
            }

			_dependencies = dependencies;
            _logger = logger ?? new MockLogger();

            // Adds a CoroutineHandler to this GameObject. It goes into the one RequestFactory that
            // both the XSF request factory and the content downloader share.
            var coroutineHandler = gameObject.AddComponent<CoroutineHandler>();

            var requestFactory = new RequestFactory(coroutineHandler);

            // The same storage object is the modules' request storage and the only updatable, so
            // this component's Update drives its Update every frame.
            var requestStorage = new RequestStorage(_logger);
            _xsfRequestsFactory = new XsfRequestFactory(_dependencies.ServerUrl, requestFactory, _dependencies.ServerVersion);

            _authManager = new AuthManager(_dependencies.DataStorage, _logger);
            _updatables = new List<IUpdatable> { requestStorage };
            _requestsStorage = requestStorage;
            
            var contentDownloader = new ContentDownloader(requestFactory, _requestsStorage);

            // Saved authorization is loaded before any module is built, so IsAuthorized reflects
            // the stored data right after Init.
            _authManager.Load();
            _staticHost = _dependencies.ServerUrl;

            var moduleDependencies = new ModuleDependencies(_xsfRequestsFactory, _requestsStorage, _logger);

            // Initializers read _dependencies, _authManager and _staticHost, so all three must be
            // assigned above this call.
            InitModules(moduleDependencies, contentDownloader);
            
            // Set last so that a Run call made before this point still throws instead of reaching
            // a module that is not yet created.
            _initialized = true;
			Log("XSF Module init completed");
			return true;
        }

        private void InitModules(ModuleDependencies dependencies, IContentDownloader contentDownloader)
        {        
            // NonPublic is included so the private initializers are found. Reflection does not
            // promise declaration order, so no initializer may rely on another having run.
            var methods = GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(methodInfo => Attribute.IsDefined(methodInfo, typeof(ModuleInitializerAttribute)));

            // One array is reused for every call. An initializer with a different parameter list
            // would make Invoke throw and stop Init partway.
            var parameters = new object[] { dependencies, contentDownloader };

            foreach (var method in methods)
            {
                method.Invoke(this, parameters);
            }

            _profileModule = new ProfileModule(dependencies, _authManager);
        }

        private void Log(string msg) 
        {
            _logger.Log(msg);
        }

        /// <summary>
        /// Unity calls this once per frame. Before Init, _updatables is null, so nothing runs.
        /// </summary>
        private void Update()
        {
            if (_updatables == null)
            {
                return;
            }
            
            for (var i = 0; i < _updatables.Count; i++)
            {
                _updatables[i].Update();
            }
        }

        /// <summary>
        /// Uses the module built by InitProfileItemModule and has the same initialization guard as
        /// the other Run methods.
        /// </summary>
        public void RunProfileItemsRequest(ProfileItemRequestModel model, Action<ProfileItemResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError)
        {
            if (!_initialized)
            {
                throw new NotInitializedException();
            }

			_profileItemsModule.SendRequest(model, onSuccess, onError);
        }

        #endregion
    }
}
