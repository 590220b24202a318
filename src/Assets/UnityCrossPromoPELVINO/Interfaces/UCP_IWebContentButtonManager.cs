/*
 * Button manager contract: Start begins its work and Changed reports updates.
 */
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;
using System;
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    public interface UCP_IWebContentButtonManager
    {
        event EventHandler<UCP_EventArgsGeneric<UCP_IEventIdentifier>> Changed;
        void Start();
    }
}
