/*
 * Factory contract that builds data sources and players from their DTOs.
 */
using LorvoDex;
using LorvoDex.Entities;
using LorvoDex.Services;
using Valvavel.Contracts.Server;

namespace Valvavel.Contracts.Server {
	public interface IPluginManager {
		IDataSource CreateNewDataSource(DataSourceDTO datasourceDTO);

		IPlayer CreateNewPlayer(PlayerDTO playerDTO);
	}
}
