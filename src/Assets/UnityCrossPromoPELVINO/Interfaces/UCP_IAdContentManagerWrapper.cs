/*
 * Narrow wrapper over ad content: window URI, enabled flag, WrapperChanged event, content fetch
 * and cache clearing.
 */
using System;
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    public interface UCP_IAdContentManagerWrapper
    {
        string CrossPromoWindowURI { get; }
        bool UCPWindowIsEnabled { get; }
        event EventHandler<UCP_EventArgsGeneric<UCP_IEventIdentifier>> WrapperChanged;
        void GetWebContent();
        void ClearCache();
    }
}
