/*
 * The player signed in on this device, asked from the implementation each time it is read; null
 * while nobody is signed in.
 */
using System;
using System.Collections.Generic;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
	[Serializable]
	public sealed class NZLocalPlayer : NZPlayer
	{
		public static NZLocalPlayer currentPlayer
		{
			get {
				return InterfaceBroker.Request<NZLocalPlayer>(
					"Valrinor://LocalPlayer.getCurrentPlayer",
					() => null,
					(code, description, contents) => {
						var player = contents["player"] as Dictionary<string, object>;
						return player == null ? null : new NZLocalPlayer(player);
					},
					null
				).Acquire(false).content;
			}
		}

		internal NZLocalPlayer(Dictionary<string, object> dic) : base(dic) { }
	}
}
