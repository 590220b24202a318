/*
 * Declares the client facade for XSF server calls. Init takes a dependencies object and an
 * optional logger and returns a bool. Each Run method sends one request and returns nothing, so
 * its result arrives only through onSuccess with a typed response model or through onError with
 * ResponseErrorEventArgs. Models come from two namespace families, CalveVel.Helpers.XSF and
 * Calvevel.Xsf, whose names differ only by letter case.
 */
using System;
using Calvevel.Xsf.ClientModules.Validation;
using Melteria.XsfClient.Models.Response.Error;
using Melteria.XsfClient.Modules.Authorization;
using Calvevel.Xsf.ClientModules.User;
using Calvevel.Xsf.ClientModules.Profile;
using Melteria.XsfClient.Infrastructure.Logging;
using CalveVel.Helpers.XSF.ClientModules.CheckToken;
using CalveVel.Helpers.XSF.ClientModules.Invite;
using CalveVel.Helpers.XSF.ClientModules.Scores;
using CalveVel.Helpers.XSF.ClientModules.Time;
using CalveVel.Helpers.XSF.ClientModules.Do;
using CalveVel.Helpers.XSF.ClientModules.GraphApi;
using Calvevel.Xsf.Model;
using Calvevel.Xsf.ClientModules.AskConfig;
using Calvevel.Xsf.ClientModules.FileData;

namespace CalveVel.Helpers.XSF.Model
{
    /// <summary>
    /// If a short type name exists in two imported namespaces, it no longer compiles because it is
    /// ambiguous, so adding a model with the same short name to another imported namespace breaks
    /// the short-named members here.
    /// </summary>
    public interface ICustomXsfServer
    {
        /// <summary>
        /// The logger defaults to null, so callers may pass only the dependencies; the bool return
        /// is the only success signal Init gives.
        /// </summary>
        bool Init(IXsfEditableDependencies dependencies, ILogger logger = null);

        /// <summary>
        /// Returns an IXsfEditableDependencies reference, the same type that Init accepts.
        /// </summary>
        IXsfEditableDependencies GetDependencyReference();

        /// <summary>
        /// Both FileLink models are named in full from CalveVel.Helpers.XSF because no using
        /// imports that namespace.
        /// </summary>
        void RunLinkRequest(CalveVel.Helpers.XSF.ClientModules.FileLink.FileLinkRequestModel model,
            Action<CalveVel.Helpers.XSF.ClientModules.FileLink.FileLinkResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError);

        /// <summary>
        /// The request model is in CalveVel.Helpers.XSF and the response model is in Calvevel.Xsf.
        /// The namespaces differ by case, so keep both full names if either type moves.
        /// </summary>
        void RunArchiveRequest(CalveVel.Helpers.XSF.ClientModules.Archive.ArchiveRequestModel model,
            Action<Calvevel.Xsf.ClientModules.Archive.ArchiveResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError);

        /// <summary>
        /// The request model resolves through the Calvevel.Xsf AskConfig using. The response is
        /// named from CalveVel.Helpers.XSF.
        /// </summary>
        void RunAskConfigRequest(AskConfigRequestModel model,
             Action<CalveVel.Helpers.XSF.ClientModules.AskConfig.AskConfigResponseModel> onSuccess,
             Action<ResponseErrorEventArgs> onError);

        /// <summary>
        /// The Dir models are also named in full from CalveVel.Helpers.XSF, since there is no Dir
        /// using.
        /// </summary>
        void RunDirRequest(CalveVel.Helpers.XSF.ClientModules.Dir.DirRequestModel model,
            Action<CalveVel.Helpers.XSF.ClientModules.Dir.DirResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError);

        /// <summary>
        /// Both PurchVal names are short, so they resolve through the usings.
        /// </summary>
        void RunPurchValRequest(PurchValRequestModel model,
            Action<PurchValResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError);

        /// <summary>
        /// This is the reverse of Archive: the request is from Calvevel.Xsf and the response is
        /// from CalveVel.Helpers.XSF.
        /// </summary>
        void RunVersionsRequest(Calvevel.Xsf.ClientModules.Versions.VersionsRequestModel model,
            Action<CalveVel.Helpers.XSF.ClientModules.Versions.VersionsResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError);

        void RunTimeRequest(Action<TimeResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError);

        /// <summary>
        /// The FileData model names are short; the only using with FileData in its path is the
        /// Calvevel.Xsf one.
        /// </summary>
        void RunFileDataRequest(FileDataRequestModel model,
             Action<FileDataResponseModel> onSuccess,
             Action<ResponseErrorEventArgs> onError);

        /// <summary>
        /// This property is read-only, and nothing in this interface sets it directly.
        /// </summary>
        bool IsAuthorized { get; }

        /// <summary>
        /// The anonymous and the other authorization request take no model and return the same
        /// AuthorizationResponseModel type, so one success handler can serve both.
        /// </summary>
        void RunAnonymousAuthRequest(Action<AuthorizationResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError);

        void RunFacebookAuthRequest(Action<AuthorizationResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError);

        void RunUserRequest(Action<UserResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError);

        void RunCheckTokenRequest(Action<CheckTokenResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError);

        /// <summary>
        /// The request model comes from Calvevel.Xsf and the response resolves through the
        /// CalveVel.Helpers.XSF Invite using.
        /// </summary>
        void RunInviteRequest(Calvevel.Xsf.ClientModules.Invite.InviteRequestModel model,
            Action<InviteResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError);

        void RunProfileRequest(ProfileRequestModel model,
            Action<ProfileResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError);

        void RunScoresRequest(ScoresRequestModel model,
            Action<ScoresResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError);

        /// <summary>
        /// The request is named in full from Calvevel.Xsf, while DoResponseModel stays short and
        /// resolves through the usings, which import the CalveVel.Helpers.XSF Do namespace.
        /// </summary>
        void RunDoRequest(Calvevel.Xsf.ClientModules.Do.DoRequestModel model,
            Action<DoResponseModel> onSuccess,
            Action<ResponseErrorEventArgs> onError);

        /// <summary>
        /// GraphApiConsts, in an imported namespace, holds the base address and a
        /// request-parameters key for this module.
        /// </summary>
        void RunGraphApiRequest(GraphApiRequestModel model,
             Action<GraphApiResponseModel> onSuccess,
             Action<ResponseErrorEventArgs> onError);
    }
}
