/*
 * Messages in a player's message box (mail with attached items), loaded page by page from the
 * implementation. Only what the game reads: title, body and the attached items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Valrinor.SDK.Internal;

namespace Valrinor.SDK
{
	[Serializable]
	public sealed class NZMessage : NZObject<string, object>
	{
		/// <summary>The page key that asks for the first page.</summary>
		public static readonly long PageKeyInit = long.MaxValue;

		[Flags]
		public enum NZMessageState
		{
			Unread = 1,
			Read = 1 << 1,
			Expired = 1 << 2,
			Deleted = 1 << 3,
			All = Unread | Read | Expired | Deleted
		}

		public sealed class NZMessageResponse
		{
			public List<NZMessage> messages { get; internal set; }
		}

		public string title
		{
			get { return this.GetValueOrDefault<string, string>("title", null); }
		}

		public string body
		{
			get { return this.GetValueOrDefault<string, string>("body", null); }
		}

		public List<NZItem> items
		{
			get {
				var items = this.GetValueOrDefault<string, IEnumerable>("items", null);
				return items == null ? null : items.Cast<Dictionary<string, object>>().Select(x => new NZItem(x)).ToList();
			}
		}

		internal NZMessage(Dictionary<string, object> dic) : base(dic) { }

		public static void LoadMessages(string messageBoxId, NZMessageState states, long pageKey, int count, Action<NZResult<NZMessageResponse>> callback)
		{
			InterfaceBroker.RequestAsync(
				"Valrinor://Message.loadMessages",
				() => new Dictionary<string, object> {
					{ "messageBoxId", messageBoxId },
					// the implementation takes the state flags by name
					{ "states", Enum.GetValues(typeof(NZMessageState)).Cast<NZMessageState>().Where(x => x != NZMessageState.All && (states & x) != 0).Select(x => x.ToString()).ToList() },
					{ "pageKey", pageKey },
					{ "count", count }
				},
				(code, description, contents) => code != NZResult.NZResultCode.Success ? null : new NZMessageResponse {
					messages = ((IEnumerable)contents["messages"]).Cast<Dictionary<string, object>>().Select(x => new NZMessage(x)).ToList()
				},
				null,
				callback
			);
		}
	}
}
