// Stand-in for the game's missing IntChangeArgs: the arguments of IUserStorage.CurrencyValueChanged; nothing reads a member of them.
using System;

namespace Assets.Scripts.UCP.SynchronizedValues
{
    public class IntChangeArgs : EventArgs
    {
    }
}
