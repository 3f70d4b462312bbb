/*
 * Input role contract: refreshes data sources for a connection and identifier, and lists its
 * plugins as DTOs.
 */
using LorvoDex;
using LorvoDex.Entities;
using System.Collections.Generic;

namespace Valvavel.Contracts.Server {
	public interface IInputRole : IRole {
		void UpdateDataSourcesList(IInternalConnection coreConnection, string Identifier);
		List<MediaServerPluginDTO> GetPluginsAsDTO();
	}
}
