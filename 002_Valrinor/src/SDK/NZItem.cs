/*
 * Read-only view of an item record held in a string-keyed map: its id, code, quantity, two time
 * values and state. Each property reads its key through GetValueOrDefault and falls back to a
 * default when the key is missing. Instances can be created only within the assembly.
 */
using System;
using System.Collections.Generic;

namespace Valrinor.SDK
{

    [Serializable]
    public sealed class NZItem : NZObject<string, object>
    {
        private static readonly string keyItemId = "itemId";
        private static readonly string keyItemCode = "itemCode";
        private static readonly string keyQuantity = "quantity";
        private static readonly string keyExpiryTime = "expiredTime";
        private static readonly string keyValidateTime = "validityTime";
        private static readonly string keyState = "state";

        /// <summary>
        /// Registered and Sent share the value 0 with Unconfirmed, so a stored 0 compares equal to
        /// all three names.
        /// </summary>
        public enum NZItemState : int
        {
            Unconfirmed = 0,
            Confirmed = 1,
            Expired = 2,

            Registered = Unconfirmed,
            Sent = Unconfirmed
        }

        public string itemId
        {
            get { return this.GetValueOrDefault<string, string>(keyItemId, null); }
        }

        public string itemCode
        {
            get { return this.GetValueOrDefault<string, string>(keyItemCode, null); }
        }

        public long quantity
        {
            // A missing quantity reads as 0; the two time values below also read as 0 when
            // missing.
            get { return this.GetValueOrDefault<string, long>(keyQuantity, 0); }
        }

        public long validateTime
        {
            get { return this.GetValueOrDefault<string, long>(keyValidateTime, 0); }
        }

        public long expiryTime
        {
            get { return this.GetValueOrDefault<string, long>(keyExpiryTime, 0); }
        }

        public NZItemState state
        {
            // A missing state reads as Expired, not as Unconfirmed.
            get { return this.GetValueOrDefault<string, NZItemState>(keyState, NZItemState.Expired); }
        }
    
        internal NZItem(Dictionary<string, object> dic) : base(dic) { }
    }


}
