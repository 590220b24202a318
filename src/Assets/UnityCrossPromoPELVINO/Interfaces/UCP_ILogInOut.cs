/*
 * Login and logout contract for the cross-promo side. Login returns a bool, server results arrive
 * through Complete carrying UCP_IServerResponseData, and state changes arrive through Changed.
 */
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;
using System;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    public interface UCP_ILogInOut
    {
        event EventHandler<UCP_ServerEventArgsGeneric<UCP_IServerResponseData>> Complete;
        event EventHandler<UCP_EventArgsGeneric<UCP_IEventIdentifier>> Changed;


        bool Login();
        void Logout();

        /// <summary>
        /// FacebookId is read-only here, so this interface offers no way to set it.
        /// </summary>
        string FacebookId { get; }
    }
}
