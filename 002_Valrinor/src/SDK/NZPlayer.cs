/*
 * A player as the platform reports it; the game reads its id.
 */
using System;
using System.Collections.Generic;

namespace Valrinor.SDK
{
	[Serializable]
	public class NZPlayer : NZObject<string, object>
	{
		public string playerId
		{
			get { return this.GetValueOrDefault<string, string>("playerId", null); }
		}

		internal NZPlayer(Dictionary<string, object> dic) : base(dic) { }
	}
}
