/*
 * Declares a request between two users, identified by id and name and typed as Ask, Ignore, Grant
 * or Invite.
 */
namespace CalveVel.Profile.Requests {
	public enum RequestType {
		Ask,
		Ignore,
		Grant,
		Invite
	}

	public interface IRequest {
		string FromID { get; }
		string FromName { get; }
		string ToID { get; }
		string ToName { get; }
		RequestType Type { get; }
		/// <summary>
		/// This overload takes an IRequest and does not replace object.Equals.
		/// </summary>
		bool Equals( IRequest request );
	}
}
