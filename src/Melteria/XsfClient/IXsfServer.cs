/*
 * Entry point the game uses to reach the server. Init takes the host settings and an optional
 * logger and returns a bool. IsAuthorized and AuthorizationType describe the current
 * authorization, and Logout ends it. Each Run method sends one kind of request. It reports the
 * outcome through two callbacks: onSuccess receives a typed response model, and onError receives
 * ResponseErrorEventArgs.
 */
using System;

using Melteria.XsfClient.Consts;
using Melteria.XsfClient.Dependencies;
using Melteria.XsfClient.Infrastructure.Logging;
using Melteria.XsfClient.Models.Response.Error;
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

namespace Melteria.XsfClient
{
    public interface IXsfServer
    {
        bool IsAuthorized { get; }

        /// <summary>
        /// Holds one of the AuthType values: None, Anonymous or Facebook.
        /// </summary>
        AuthType AuthorizationType { get; }

        void Logout();

        /// <summary>
        /// The logger parameter is optional and defaults to null.
        /// </summary>
        bool Init(IXsfInteractionDependencies dependencies, ILogger logger = null);

        void RunAppVersionRequest(AppVersionRequestModel model, Action<AppVersionResponseModel> onSuccess,
                                  Action<ResponseErrorEventArgs> onError);

        /// <summary>
        /// Takes no request model; the caller learns the result only through the two callbacks.
        /// </summary>
        void RunAnonymousAuthRequest(Action<AuthorizationResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError);

        void RunFacebookAuthRequest(Action<AuthorizationResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError);

        void RunDownloadCustomFilesRequest(DataRequestModel model, Action<DataDownloadedResponseModel> onSuccess,
                                           Action<ResponseErrorEventArgs> onError);

        void RunExchangeRequest(ExchangeBaseRequestModel model, Action<ExchangeResponseModel> onSuccess,
                                Action<ResponseErrorEventArgs> onError);

        void RunImagesRequest(Action<ImagesResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError);

        void RunInAppsRequest(Action<InAppResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError);

        /// <summary>
        /// Returns the same DataDownloadedResponseModel as RunDownloadCustomFilesRequest, so both
        /// answers share one result shape.
        /// </summary>
        void RunLevelSyncRequest(LevelsDataRequestModel model, Action<DataDownloadedResponseModel> onSuccess,
                                 Action<ResponseErrorEventArgs> onError);

        /// <summary>
        /// ProfileResponseModel here is the alias from the using directives. It points to the
        /// Calvevel.Xsf.ClientModules.Profile type, not to one in the Melteria Profile module.
        /// </summary>
        void RunProfileRequest(ProfileRequestModel model, Action<ProfileResponseModel> onSuccess,
                               Action<ResponseErrorEventArgs> onError);

        void RunProfileItemsRequest(ProfileItemRequestModel model, Action<ProfileItemResponseModel> onSuccess,
                                    Action<ResponseErrorEventArgs> onError);

        void RunProgressRequest(ProgressRequestModel model, Action<ProgressResponseModel> onSuccess,
                                Action<ResponseErrorEventArgs> onError);

        void RunRankingsRequest(RankingRequestModel model, Action<RankingResponseModel> onSuccess,
                                Action<ResponseErrorEventArgs> onError);

        void RunTimeRequest(Action<TimeResponseModel> onSuccess, Action<ResponseErrorEventArgs> onError);
    }
}
