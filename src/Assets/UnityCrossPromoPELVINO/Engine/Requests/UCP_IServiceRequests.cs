/*
 * Runs service requests: authorization, ad campaigns, a banner read by ID and local path, currency
 * sync with an unchecked amount, currency fetch, level completion and profile merge. It also
 * raises Changed, Completed with server response data, and Failed with server error data.
 */
using System;
using Assets.UnityCrossPromoPELVINO.Interfaces;
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;

namespace Assets.UnityCrossPromoPELVINO.Engine.Requests
{
    public interface UCP_IServiceRequests
    {
        void RunRequestAuthorization();
        void RunRequestGetAdCampaigns();
        void RunRequestReadBanner(string id, string localCampaignPath);
        void RunRequestSynchronizeCurrency(int uncheckedCurrency);
        void RunRequestGetCurrency();
        void RunRequestLevelCompleted(UCP_IApplicationEventIdentifier args);
        void RunRequestMergeProfile();

        event EventHandler<UCP_EventArgsGeneric<UCP_IEventIdentifier>> Changed;
        event EventHandler<UCP_ServerEventArgsGeneric<UCP_IServerResponseData>> Completed;
        event EventHandler<UCP_ServerErrorEventArgs<UCP_IServerErrorData>> Failed;
    }
}
