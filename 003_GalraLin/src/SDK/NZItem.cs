/*
 * Wraps one item record received as a dictionary and exposes its fields as read-only properties,
 * each with a fallback for a missing key.
 */
using System.Collections.Generic;

namespace GalraLin.SDK
{
	public sealed class NZItem : NZObject<string, object>
	{
		static readonly string keyItemId = "itemId";
		static readonly string keyItemCode = "itemCode";
		static readonly string keyQuantity = "quantity";
		/// <summary>
		/// Stored key names differ from the property names: expiryTime reads "expiredTime" and
		/// validateTime reads "validityTime".
		/// </summary>
		static readonly string keyExpiryTime = "expiredTime";
		static readonly string keyValidateTime = "validityTime";
		static readonly string keyState = "state";

		#region Native
		public string itemId
		{
			get
			{
				return this.GetValueOrDefault<string, string>(keyItemId, null);
			}
		}

		public string itemCode
		{
			get
			{
				return this.GetValueOrDefault<string, string>(keyItemCode, null);
			}
		}

		public int quantity
		{
			get
			{
				return this.GetValueOrDefault<string, int>(keyQuantity, 0);
			}
		}
		public long validateTime
		{
			get
			{
				return this.GetValueOrDefault<string, long>(keyValidateTime, 0L);
			}
		}
		public long expiryTime
		{
			get
			{
				return this.GetValueOrDefault<string, long>(keyExpiryTime, 0L);
			}
		}
		public NZItemState state
		{
			get
			{
				// A record with no state falls back to Expired.
				return this.GetValueOrDefault<string, NZItemState>(keyState, NZItemState.Expired);
			}
		}

		public enum NZItemState
		{
			Unconfirmed = 0,
			Confirmed = 1,
			Expired = 2,
			/// <summary>
			/// Registered and Sent share the value 0 with Unconfirmed, so comparing state with any
			/// of the three gives the same answer.
			/// </summary>
			Registered = Unconfirmed,
			Sent = Unconfirmed
		}
		#endregion

		internal NZItem(Dictionary<string, object> dic)
			: base(dic)
		{
		}
	}
}
