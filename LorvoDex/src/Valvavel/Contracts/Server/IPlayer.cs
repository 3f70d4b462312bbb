/*
 * Player contract: identifier and numeric id, start and stop, last-seen time, event intake, an
 * activity check and a package stream.
 */
using LorvoDex;
using LorvoDex.Entities;
using System;
using System.IO;

namespace Valvavel.Contracts.Server {
	public interface IPlayer {
		string Identifier { get; }
		int Id {
			get;
		}

		void Start();
		void Stop(bool cleanup);
		DateTime LastSeen {
			get;
			set;
		}

		void AddNewEvent(PlayerEventDTO playerEvent);
		bool IsActive();

		Stream GetPlayerPackage();
	}
}
