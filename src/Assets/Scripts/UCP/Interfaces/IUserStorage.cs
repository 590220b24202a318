/*
 * Holds the user currency as a synchronized int, with an event for its changes and a call that
 * modifies its value.
 */
using System;
using Assets.Scripts.UCP.SynchronizedValues;

namespace Assets.Scripts.UCP.Interfaces
{
    public interface IUserStorage
    {
        SynchronizedInt Currency { get; }

        event EventHandler<IntChangeArgs> CurrencyValueChanged;

        void ModifyCurrencyValue(int CurrencyValue);
    }
}
