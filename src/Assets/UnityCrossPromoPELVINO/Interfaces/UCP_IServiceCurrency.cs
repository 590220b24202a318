/*
 * Currency service contract: Init, modify the value by an int amount that may be negative, request
 * the current value, synchronize, and report through Changed.
 */
using Assets.UnityCrossPromoPELVINO.Shared.Helpers;
using Assets.UnityCrossPromoPELVINO.Shared.Interfaces;
using System;

namespace Assets.UnityCrossPromoPELVINO.Interfaces
{
    public interface UCP_IServiceCurrency
    {
        void Init();

        void ModifyCurrencyValue(int value);

        void RunRequestGetCurrency();

        /// <summary>
        /// SynchronizeCurrency and SynchronizeCurrencyInProgress are two separate calls.
        /// </summary>
        void SynchronizeCurrency();

        void SynchronizeCurrencyInProgress();

        event EventHandler<UCP_EventArgsGeneric<UCP_IEventIdentifier>> Changed;
    }
}
