/*
 * Server role that also exposes its services and a system account user token.
 */
using LorvoDex;

namespace Valvavel.Contracts.Server {
	public interface IServerRole : IRole {
		IValvavelServices Services {
			get;
		}
		string SystemAccountUserToken { get; }
	}
}
