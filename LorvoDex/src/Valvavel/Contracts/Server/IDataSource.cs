/*
 * Contract for a data source that can be started, stopped and updated, tracked by identifier and
 * last-seen time.
 */
using LorvoDex;
using System;

namespace Valvavel.Contracts.Server {
	public interface IDataSource {
		string Identifier { get; set; }

		void Start();
		void Stop();
		DateTime LastSeen { get; set; }


		void Update();
	}
}
