/*
 * Declares an empty permanent-singleton network manager with no members of its own.
 */
using CalveVel.Helpers.Singleton;

namespace CalveVel.Helpers.Network
{
    public class NetworkManager : PermanentSingleton<NetworkManager>
    {
    }
}
