/*
 * Exposes the current AuthorizedData through a read-only property.
 */
using Melteria.XsfClient.Modules.Authorization;

namespace Melteria.XsfClient
{
	public interface IAuthProvider {
		AuthorizedData AuthData { get; }
	}
}
