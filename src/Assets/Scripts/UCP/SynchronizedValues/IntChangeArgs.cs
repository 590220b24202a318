using System;

namespace Assets.Scripts.UCP.SynchronizedValues
{
    /// <summary>
    /// The arguments of IUserStorage.CurrencyValueChanged; nothing reads a member of them.
    /// </summary>
    public class IntChangeArgs : EventArgs
    {
    }
}
