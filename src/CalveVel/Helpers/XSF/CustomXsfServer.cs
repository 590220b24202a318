/*
 * A Unity component that owns the whole XSF client. Init builds a two-layer request factory, a
 * request storage, an auth manager and one module per request type. Each Run…Request method then
 * hands a model and its callbacks to the matching module. Every public method except IsAuthorized
 * first calls CheckInitialization, so Init must complete before any request. Authorization
 * requests store the returned SID, and the user, check-token, invite, profile, scores and do
 * requests attach credentials from the dependencies whenever the auth manager reports an
 * authorized state. Unity's per-frame Update drives the request storage, which the modules share.
 */
using System;
using System.Collections.Generic;
using CalveVel.Helpers.XSF.ClientModules.Archive;
using CalveVel.Helpers.XSF.ClientModules.AskConfig;
using CalveVel.Helpers.XSF.ClientModules.CheckToken;
using CalveVel.Helpers.XSF.ClientModules.Dir;
using CalveVel.Helpers.XSF.ClientModules.Do;
using CalveVel.Helpers.XSF.ClientModules.FileLink;
using CalveVel.Helpers.XSF.ClientModules.GraphApi;
using CalveVel.Helpers.XSF.ClientModules.Invite;
using CalveVel.Helpers.XSF.ClientModules.Profile;
using CalveVel.Helpers.XSF.ClientModules.Scores;
using CalveVel.Helpers.XSF.ClientModules.Time;
using CalveVel.Helpers.XSF.ClientModules.User;
using CalveVel.Helpers.XSF.ClientModules.Validation;
using CalveVel.Helpers.XSF.ClientModules.Versions;
using CalveVel.Helpers.XSF.Engine.RequestFactory;
using CalveVel.Helpers.XSF.Engine.Requests;
using CalveVel.Helpers.XSF.Model;
using Calvevel.Xsf.ClientModules.Archive;
using Calvevel.Xsf.ClientModules.AskConfig;
using Calvevel.Xsf.ClientModules.Do;
using Calvevel.Xsf.ClientModules.FileData;
using Calvevel.Xsf.ClientModules.Invite;
using Calvevel.Xsf.ClientModules.Profile;
using Calvevel.Xsf.ClientModules.User;
using Calvevel.Xsf.ClientModules.Validation;
using Calvevel.Xsf.ClientModules.Versions;
using Calvevel.Xsf.Model;
using Melteria.XsfClient;
using Melteria.XsfClient.Consts;
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Engine.RequestFactory;
using Melteria.XsfClient.Engine.Requests;
using Melteria.XsfClient.Engine.RequestsStorage;
using Melteria.XsfClient.Exceptions;
using Melteria.XsfClient.Infrastructure;
using Melteria.XsfClient.Infrastructure.Async;
using Melteria.XsfClient.Infrastructure.Auth;
using Melteria.XsfClient.Infrastructure.Logging;
using Melteria.XsfClient.Models.Request;
using Melteria.XsfClient.Models.Response.Error;
using Melteria.XsfClient.Modules;
using Melteria.XsfClient.Modules.Authorization;
using UnityEngine;
using ILogger = Melteria.XsfClient.Infrastructure.Logging.ILogger;
namespace CalveVel.Helpers.XSF
{
    public class CustomXsfServer : MonoBehaviour, ICustomXsfServer
    {
        /// <summary>
        /// Reads straight through to the auth manager that Init creates and loads, so it has
        /// meaning only after Init.
        /// </summary>
        public bool IsAuthorized { get { return this._authManager.IsAuthorized; } }

        /// <summary>
        /// Each module field is assigned once in InitModules and used only by its Run method; the
        /// anonymous and Facebook auth modules share model types but are separate instances.
        /// </summary>
        private IXsfModule<TimeRequestModel, TimeResponseModel> _timeModule;
        private IXsfModule<ArchiveRequestModel, ArchiveResponseModel> _archiveModule;
        private IXsfModule<FileLinkRequestModel, FileLinkResponseModel> _linkModule;
        private IXsfModule<AskConfigRequestModel, AskConfigResponseModel> _askConfigModule;
        private IXsfModule<PurchValRequestModel, PurchValResponseModel> _purchValModule;
        private IXsfModule<VersionsRequestModel, VersionsResponseModel> _versionsModule;
        private IXsfModule<DirRequestModel, DirResponseModel> _dirModule;
        private IXsfModule<FileDataRequestModel, FileDataResponseModel> _fileDataModule;
        private IXsfModule<AuthorizationRequestModel, AuthorizationResponseModel> _anonymousAuthModule;
        private IXsfModule<AuthorizationRequestModel, AuthorizationResponseModel> _fbAuthModule;
        private IXsfModule<UserRequestModel, UserResponseModel> _userModule;
        private IXsfModule<CheckTokenRequestModel, CheckTokenResponseModel> _checkTokenModule;
        private IXsfModule<InviteRequestModel, InviteResponseModel> _inviteModule;
        private IXsfModule<ProfileRequestModel, ProfileResponseModel> _profileModule;
        private IXsfModule<ScoresRequestModel, ScoresResponseModel> _scoresModule;
        private IXsfModule<DoRequestModel, DoResponseModel> _doModule;
		private IXsfModule<GraphApiRequestModel, GraphApiResponseModel> _graphApiModule;

        /// <summary>
        /// Holds the login state that Init loads from DataStorage and that RunAuthRequest updates
        /// after each successful authorization.
        /// </summary>
        private IAuthManager _authManager;
        /// <summary>
        /// Settings object supplied by the caller and read again on every request for tokens, ids
        /// and platform, so changes made through GetDependencyReference apply to the next call.
        /// </summary>
        private IXsfEditableDependencies _dependencies;
        private IRequestFactory _xsfRequestsFactory;
        private IRequestStorage _requestsStorage;
        /// <summary>
        /// Objects ticked from Update; Init fills it with the request storage alone, and it stays
        /// null until then, which Update checks.
        /// </summary>
        private IList<IUpdatable> _updatables;
        private ILogger _logger;
        /// <summary>
        /// Set only as the last step of Init, so a throw partway through leaves it false; it blocks
        /// a second Init and gates every Run method.
        /// </summary>
        private bool _initialized;

        /// <summary>
        /// Returns false and changes nothing when already initialized; a missing logger becomes a
        /// MockLogger. The factory and storage must exist before InitModules, because every module
        /// receives them through ModuleDependencies.
        /// </summary>
        public bool Init(IXsfEditableDependencies dependencies, ILogger logger = null)
        {
            if (this._initialized)
                return false;

            this._dependencies = dependencies;
            this._logger = logger ?? new MockLogger();
            // Requests start their coroutines through this handler, so they run on this
            // component's GameObject.
            var coroutineManager = gameObject.AddComponent<CoroutineHandler>();
            var customRequestFactory = new CustomRequestFactory(coroutineManager);
            var requestsStorage = new RequestStorage(this._logger);

            // The outer factory turns a protocol name into a URL under ServerUrl, and the inner
            // CustomRequestFactory builds the request object for that URL.
            this._xsfRequestsFactory = new CustomXsfRequestFactory(this._dependencies.ServerUrl, customRequestFactory, this._dependencies.ServerVersion);
            this._authManager = new AuthManager(this._dependencies.DataStorage, this._logger);
            this._updatables = new List<IUpdatable>
            {
                requestsStorage
            };
            this._requestsStorage = requestsStorage;

            // Restores saved auth state before any module exists, so IsAuthorized can already be
            // true when Init returns.
            this._authManager.Load();

            this.InitModules();
            
            this._initialized = true;
            Log("XSF Module init completed");
            return true;
        }

        public IXsfEditableDependencies GetDependencyReference()
        {
            this.CheckInitialization();
            return this._dependencies;
        }

        /// <summary>
        /// The Facebook token fills the model's first slot here, while the anonymous path puts
        /// DeviceId there; the other three values are the same for both.
        /// </summary>
        public void RunFacebookAuthRequest(Action<AuthorizationResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError)
        {
            this.CheckInitialization();
            var model = new AuthorizationRequestModel(this._dependencies.FacebookToken, this._dependencies.InfinarioId,
                this._dependencies.AnalyticId, this._dependencies.Platform);
            this.RunAuthRequest(this._fbAuthModule, AuthType.Facebook, model, onSuccess, onError);
        }

        public void RunAnonymousAuthRequest(Action<AuthorizationResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError)
        {
            this.CheckInitialization();
            var model = new AuthorizationRequestModel(this._dependencies.DeviceId, this._dependencies.InfinarioId,
                this._dependencies.AnalyticId, this._dependencies.Platform);
            this.RunAuthRequest(this._anonymousAuthModule, AuthType.Anonymous, model, onSuccess, onError);
        }

        public void RunTimeRequest(Action<TimeResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError)
        {
            this.CheckInitialization();
            this._timeModule.SendRequest(new TimeRequestModel(), onSuccess, onError);
        }

        /// <summary>
        /// Models from the caller are forwarded unchanged; unlike the requests from RunUserRequest
        /// onward, these get no credentials attached.
        /// </summary>
        public void RunLinkRequest(FileLinkRequestModel model, Action<FileLinkResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError)
        {
            this.CheckInitialization();
            this._linkModule.SendRequest(model, onSuccess, onError);
        }

        public void RunArchiveRequest(ArchiveRequestModel model, Action<ArchiveResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError)
        {
            this.CheckInitialization();
            this._archiveModule.SendRequest(model, onSuccess, onError);
        }

        public void RunAskConfigRequest(AskConfigRequestModel model, Action<AskConfigResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError)
        {
            this.CheckInitialization();
            this._askConfigModule.SendRequest(model, onSuccess, onError);
        }

        public void RunPurchValRequest(PurchValRequestModel model, Action<PurchValResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError)
        {
            this.CheckInitialization();
            this._purchValModule.SendRequest(model, onSuccess, onError);
        }

        public void RunVersionsRequest(VersionsRequestModel model, Action<VersionsResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError)
        {
            this.CheckInitialization();
            this._versionsModule.SendRequest(model, onSuccess, onError);
        }

        public void RunDirRequest(DirRequestModel model, Action<DirResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError)
        {
            this.CheckInitialization();
            this._dirModule.SendRequest(model, onSuccess, onError);
        }

        public void RunFileDataRequest(FileDataRequestModel model, Action<FileDataResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError)
        {
            this.CheckInitialization();
            this._fileDataModule.SendRequest(model, onSuccess, onError);
        }

        public void RunUserRequest(Action<UserResponseModel> onSuccess, 
            Action<ResponseErrorEventArgs> onError)
        {
            this.CheckInitialization();
            // SetAuthCredentials returns the same object it was given, typed as RequestModel, so
            // casting back to the concrete type always succeeds.
            var model = (UserRequestModel) this.SetAuthCredentials(new UserRequestModel());
            this._userModule.SendRequest(model, onSuccess, onError);
        }

        public void RunCheckTokenRequest(Action<CheckTokenResponseModel> onSuccess, 
            Action<ResponseErrorEventArgs> onError)
        {
            this.CheckInitialization();
            var model = (CheckTokenRequestModel) this.SetAuthCredentials(new CheckTokenRequestModel());
            this._checkTokenModule.SendRequest(model, onSuccess, onError);
        }

        public void RunInviteRequest(InviteRequestModel model, 
            Action<InviteResponseModel> onSuccess, 
            Action<ResponseErrorEventArgs> onError)
        {
            this.CheckInitialization();
            // The caller's model is changed in place, so a model reused for a later call still
            // carries the credentials written now.
            var inputModel = (InviteRequestModel) this.SetAuthCredentials(model);
            this._inviteModule.SendRequest(inputModel, onSuccess, onError);
        }

        public void RunProfileRequest(ProfileRequestModel model, 
            Action<ProfileResponseModel> onSuccess, 
            Action<ResponseErrorEventArgs> onError)
        {
            this.CheckInitialization();
            var inputModel = (ProfileRequestModel) this.SetAuthCredentials(model);
            this._profileModule.SendRequest(inputModel, onSuccess, onError);
        }

        public void RunScoresRequest(ScoresRequestModel model, 
            Action<ScoresResponseModel> onSuccess, 
            Action<ResponseErrorEventArgs> onError)
        {
            this.CheckInitialization();
            var inputModel = (ScoresRequestModel) this.SetAuthCredentials(model);
            this._scoresModule.SendRequest(inputModel, onSuccess, onError);
        }

        public void RunDoRequest(DoRequestModel model, 
            Action<DoResponseModel> onSuccess, 
            Action<ResponseErrorEventArgs> onError)
        {
            this.CheckInitialization();
            var inputModel = (DoRequestModel) this.SetAuthCredentials(model);
            this._doModule.SendRequest(inputModel, onSuccess, onError);
        }

		/// <summary>
		/// Sent without credentials; CustomXsfRequestFactory routes the fbgraphapi protocol by the
		/// fb_request_params value.
		/// </summary>
		public void RunGraphApiRequest(GraphApiRequestModel model,
            Action<GraphApiResponseModel> onSuccess, 
            Action<ResponseErrorEventArgs> onError) {
			this.CheckInitialization();
			this._graphApiModule.SendRequest(model, onSuccess, onError);
		}

        /// <summary>
        /// All modules share one ModuleDependencies instance, and so one factory chain, request
        /// storage and logger. The modules built with _dependencies get the same settings object
        /// this class reads.
        /// </summary>
        private void InitModules()
        {
            var moduleDependencies = new ModuleDependencies(this._xsfRequestsFactory, this._requestsStorage, this._logger);
            this._timeModule = new TimeModule(moduleDependencies);
            this._archiveModule = new ArchiveModule(moduleDependencies);
            this._linkModule = new FileLinkModule(moduleDependencies);
            this._askConfigModule = new AskConfigModule(moduleDependencies);
            this._versionsModule = new VersionsModule(moduleDependencies);
            this._dirModule = new DirModule(moduleDependencies);
            this._fileDataModule = new FileDataModule<FileDataRequestModel, FileDataResponseModel>(moduleDependencies);
            this._anonymousAuthModule = new AnonymousAuthorizationModule(moduleDependencies);
            this._fbAuthModule = new FacebookAuthorizationModule(moduleDependencies);
            this._purchValModule = new PurchValModule(moduleDependencies, this._dependencies);
            this._userModule = new UserModule(moduleDependencies, this._dependencies);
            this._checkTokenModule = new CheckTokenModule(moduleDependencies, this._dependencies);
            this._inviteModule = new InviteModule(moduleDependencies, this._dependencies);
            this._profileModule = new ProfileModule(moduleDependencies, this._dependencies);
            this._scoresModule = new ScoresModule(moduleDependencies, this._dependencies);
            this._doModule = new DoModule(moduleDependencies, this._dependencies);
			this._graphApiModule = new GraphApiModule(moduleDependencies);
        }

        /// <summary>
        /// Wraps onSuccess so the SID and auth type are saved before the caller's handler runs.
        /// Errors go straight to onError, and this method does not touch the stored auth in that
        /// case.
        /// </summary>
        private void RunAuthRequest(IXsfModule<AuthorizationRequestModel, AuthorizationResponseModel> module,
            AuthType authType,
            AuthorizationRequestModel model,
            Action<AuthorizationResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError)
        {
            module.SendRequest(model, result =>
            {
                this._authManager.SaveAuth(result.SID, authType);
                onSuccess(result);
            }, onError);
        }

        /// <summary>
        /// Throws NotInitializedException until Init has completed.
        /// </summary>
        private void CheckInitialization()
        {
            if (!this._initialized)
                throw new NotInitializedException();
        }
        
        /// <summary>
        /// When not authorized, the model is returned untouched, so it posts _anonymous=1 with a
        /// null uid. When authorized with a Facebook token, it gets token plus FacebookId. Without
        /// a token, the token is null and the uid is DeviceId, which posts _anonymous=1 and
        /// uid=DeviceId.
        /// </summary>
        private RequestModel SetAuthCredentials(AuthorizedRequestModel model)
        {
            if (!this._authManager.IsAuthorized) 
                return model;

            if (!string.IsNullOrEmpty(this._dependencies.FacebookToken))
            {
                model.SetAuthCredentials(this._dependencies.FacebookToken, this._dependencies.FacebookId);
            }
            else
            {
                model.SetAuthCredentials(null, this._dependencies.DeviceId);
            }

            return model;
        }
        
        private void Log(string msg)
        {
	        this._logger.Log(msg);
        }

        /// <summary>
        /// Unity calls this every frame; before Init there is nothing to tick.
        /// </summary>
        private void Update()
        {
            if (this._updatables == null) return;
            foreach (var updatable in this._updatables)
            {
                updatable.Update();
            }
        }
	}
}
