/*
 * Connection contract that groups the service interfaces reached through one connection with start
 * and stop, readiness, a user token, an identifier and a server flag.
 */
using LorvoDex;
using LorvoDex.Services;

namespace Valvavel.Contracts.Server {
	public interface IInternalConnection {
		bool ConnectionReady { get; }


		IPublisherServices PublisherServices { get; }
		IPublisherAdminServices PublisherAdminServices { get; }
		ICoreServices CoreServices { get; }
		IFileServices FileServices { get; }
		IMediaServerServices MediaServerServices { get; }
		IPlayerServices PlayerServices { get; }
		IStatusServices StatusServices { get; }
		void Start();
		void Stop();
		string UserToken { get; }
		string Identifier { get; }
		bool IsServer { get; }
	}
}
