/*
 * Output role contract: refreshes the player list for a connection, looks up one player by
 * identifier, and lists plugins as DTOs.
 */
using LorvoDex;
using LorvoDex.Entities;
using System.Collections.Generic;

namespace Valvavel.Contracts.Server {
	public interface IOutputRole : IRole {
		void UpdatePlayerList(IInternalConnection coreConnection, string Identifier);

		IPlayer GetPlayer(string identifier);
		List<MediaServerPluginDTO> GetPluginsAsDTO();
	}
}
