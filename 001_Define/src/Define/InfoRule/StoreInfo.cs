/*
 * The store as the server sends it (getstore / lobbyentrance): the store-wide event banner
 * (storeTopText) and the products (store[]), filled by StoreManager.InitFromNetwork.
 */
namespace Define.InfoRule
{
    // The store's product type (store[].type, the store table's type column); 2 is the ticket pack
    public enum SHOP_TYPE
    {
        CHIP = 1,
        PACKAGE = 3
    }

    public class StoreInfo
    {
        public int isEvent;                 // 0 : no event
        public StoreEventType eventType;
        public long eventStart;
        public long eventEnd;
        public int eventAmount;             // event multiple
    }

    public class StoreItemInfo
    {
        public int id;
        public int type;                    // SHOP_TYPE
        public float cashUSD;
        public int chip;
        public int ticket;
        public int vipPoint;
        public int vipPointByVipExperience;
        public int isSale;
        public int isEvent;
        public int isMostPopular;
        public int isBestValue;
        public long eventStart;
        public long eventEnd;
        public int eventAmount;
        public string billingCode;          // billing product code ("code")
    }
}
