/*
 * Database settings: embedded or not, database type, credentials, a connection string per engine,
 * and switches for upgrading at startup and for Windows authentication.
 */
using LorvoDex;

namespace Valvavel.Contracts.Server {
	public interface IDatabaseSettings {
		bool EmbeddedDatabase { get; set; }
		string DatabaseType { get; set; }
		string Username { get; set; }
		string Password { get; set; }

		string FirebirdConnectionString { get; set; }
		string MsSql2008ConnectionString { get; set; }

		bool UpgradeDatabaseAtStartup { get; set; }
		bool UseWindowsAuthentication { get; set; }
	}
}
