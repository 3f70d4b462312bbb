/*
 * Base contract for every role: name, initialisation, start on a connection, stop, DTO export,
 * activity, promotion to primary and settings updates.
 */
using LorvoDex.Entities;
namespace Valvavel.Contracts.Server {
	public interface IRole {
		string GetName();

		void InitRole();

		void Start(IInternalConnection coreConnection);
		void Stop();
		ServerRoleDTO ToDTO();
		bool IsActive { get; }
		void PromoteToPrimary();
		bool UpdateSettings( BaseSettings settings, ServerRoleDTO roleDTO );
	}
}
