/*
 * Serializable pair of a numeric id and a name that identifies a channel; the parameterless
 * constructor leaves the id at 0 and the name null, and both can be set later.
 */
using LorvoDex.Entities;

namespace LORSADEX.Definitions
{
    using System;

	/// <summary>
	/// The channel that a playlist item is registered to
	/// </summary>
	[Serializable()]
	public class Channel : IChannel
	{
		public Channel()
		{
		}

		public Channel(int id, string name)
		{
			this.id = id;
			this.name = name;
		}

		private string name;
		/// <summary>
		/// The name of the channel
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		private int id;

		/// <summary>
		/// The id of the channel
		/// </summary>
		public int Id
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}
	}
}
