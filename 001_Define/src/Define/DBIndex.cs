/*
 * Key strings for reading character, item and reward fields out of keyed data, grouped in nested
 * structs that hold only constants and serve as name scopes. The string values are what a lookup
 * matches; the C# member names only help the reader.
 */
namespace Define
{
    public static class DBIndex
    {
        public struct Char
        {
            public const string Info = "characterInfo";
            public const string Id = "characterID";
            public const string Name = "characterName";
            public const string Thumb = "characterThumb";
            public const string Level = "characterLevel";
            public const string VipTier = "characterVipTier";
            public const string VipPt = "characterVipPnt";
            public const string ActivityTime = "characterActivityTime";
            public const string Exp = "characterExp";
            public const string ExpBar = "characterExpBar";
            public const string Chips = "characterChips";
            public const string Ticket = "characterTicket";
            public const string Likes = "characterLike";
            public const string Inventory = "characterInventory";
            public const string LuckyBox = "characterLuckyBox";
            public const string LuckyBoxTicketPrice = "characterLuckyBoxTicketPrice";
            /// <summary>
            /// The lookup uses the value, not the member name, so renaming the member changes
            /// nothing, but editing the string changes which key is read.
            /// </summary>
            public const string IsHaveANewMessage = "characterMessageBoxBand";
            public const string MessageBox = "characterMessageBox";
            /// <summary>
            /// Unlike the other keys in this struct, this one has no character prefix.
            /// </summary>
            public const string IsNewAccount = "isNewAccount";
        }

        public struct Item
        {
            public const string Id = "itemId";
            public const string Count = "itemCnt";
        }

        public struct Reward
        {
            public const string GiftType = "reward_gift_type";
            public const string GiftId = "reward_gift_id";
            public const string GiftQuantity = "reward_gift_quantity";
        }
    }
}
