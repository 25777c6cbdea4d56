/*
 * Holds the store catalogue sent by the server and answers lookups on it. InitFromNetwork rebuilds
 * the top event info and the item list from one JSON response and fires "OnGetChipsEvent". It then
 * opens the VIP store popup if SetPopupStore asked for it beforehand. The other methods read the
 * cached items by id or by billing code.
 */
using System.Collections.Generic;
using Define;

public class StoreManager {

	/// <summary>
	/// A one-shot request set by SetPopupStore and consumed by the next InitFromNetwork; popupType
	/// and openStoreType only matter while it is true.
	/// </summary>
	bool bPopupStore = false;
	Define.UIRule.POPUPSTOREVIP_TYPE popupType;
    Define.UIRule.STORE_TYPE openStoreType;
	
	Define.InfoRule.StoreInfo storeInfo = new Define.InfoRule.StoreInfo();
	List<Define.InfoRule.StoreItemInfo> storeItems = new List<Define.InfoRule.StoreItemInfo>();

    int storeTopTextRate = 0;

    public StoreManager()
    {
    }

    public void InitFromNetwork( SimpleJSON.JSONNode N )
    {
        SimpleJSON.JSONArray array = N["storeTopText"].AsArray;
        // These defaults stay in place when storeTopText is empty.
        storeInfo.isEvent = 0;
        storeInfo.eventType = Define.InfoRule.StoreEventType.chip;
        storeInfo.eventStart = 0;
        storeInfo.eventEnd = 0;
        storeInfo.eventAmount = 0;
        foreach (SimpleJSON.JSONNode node in array)
        {
            storeInfo.isEvent = node["isEvent"].AsInt;
            // Enum.Parse throws if eventType is not a member name, and the rest of this response
            // is then not applied.
            storeInfo.eventType = (Define.InfoRule.StoreEventType)System.Enum.Parse(typeof(Define.InfoRule.StoreEventType), node["eventType"].Value);
            storeInfo.eventStart = Util.toLong(node["eventStart"].Value);
            storeInfo.eventEnd = Util.toLong(node["eventEnd"].Value);
            storeInfo.eventAmount = node["eventAmount"].AsInt;
			// Only the first element of storeTopText is read.
			break;
        }
        storeTopTextRate = N["storeTopTextRate"].AsInt;

        //store
        storeItems.Clear();
        // The list is rebuilt in place, so a list obtained earlier from GetStoreList changes along
        // with it.
        SimpleJSON.JSONArray itemArray = N["store"].AsArray;
        foreach (SimpleJSON.JSONNode node in itemArray)
        {
            Define.InfoRule.StoreItemInfo item = new Define.InfoRule.StoreItemInfo();
            item.id = node["id"].AsInt;
            item.type = node["type"].AsInt;
            item.cashUSD = node["cashUSD"].AsFloat;
            item.chip = node["chip"].AsInt;
            item.ticket = node["ticket"].AsInt;
            item.vipPoint = node["vipPoint"].AsInt;
            item.vipPointByVipExperience  = node["vipPointByVipExperience"].AsInt;
            item.isSale = node["isSale"].AsInt;
            item.isEvent = node["isEvent"].AsInt;
            item.isMostPopular = node["isMostPopular"].AsInt;
            item.isBestValue = node["isBestValue"].AsInt;
            item.eventStart = Util.toLong(node["eventStart"].Value);
            item.eventEnd = Util.toLong(node["eventEnd"].Value);
            item.eventAmount = node["eventAmount"].AsInt;
            item.billingCode = node["code"].Value;
            storeItems.Add(item);
        }
        // Sends eventAmount only while isEvent is 1, and 0 otherwise; for example, isEvent 1 with
        // eventAmount 20 sends 20.
        GameBehaviour.Trigger("OnGetChipsEvent", storeInfo.isEvent == 1 ? storeInfo.eventAmount : 0);
		// The popup opens only after the items are rebuilt, and the flag is cleared either way, so
		// one request fires at most once.
		if( bPopupStore )
		{
			PopupStoreVip.OPEN( popupType , openStoreType );
		}
		bPopupStore = false;
    }

    //! store 정보를 가져 옵니다.
    public List<Define.InfoRule.StoreItemInfo> GetStoreList()
    {
        // Returns the live list, not a copy.
        return storeItems;
    }

    //! store 아이템 1개 정보를 가져 옵니다.
    public Define.InfoRule.StoreItemInfo GetStoreItem( int id )
    {
        // A linear search that returns the first item with this id, or null when none matches.
        int iMax = storeItems.Count;
        for (int i = 0; i < iMax; i++)
        {
            if (storeItems[i].id == id)
            {
                return storeItems[i];
            }
        }
        return null;
    }

    public Define.InfoRule.StoreInfo GetStoreInfo()
    {
        return storeInfo;
    }

    public int GetVipExpRate()
    {
        return storeTopTextRate;
    }

    /// <summary>
    /// Only records the request; the popup opens in the next InitFromNetwork call.
    /// </summary>
    public void SetPopupStore( Define.UIRule.POPUPSTOREVIP_TYPE type, bool popup, Define.UIRule.STORE_TYPE storeOpenType = Define.UIRule.STORE_TYPE.NONE )
	{
		bPopupStore = popup;
		popupType = type;
        openStoreType = storeOpenType;
	}

    public int BillingCode2Id( string billingCode )
    {
        // Returns the id of the first item with this billing code, or 0 when none matches.
        int iMax = storeItems.Count;
        for (int i = 0; i < iMax; i++)
        {
            if (storeItems[i].billingCode == billingCode)
            {
                return storeItems[i].id;
            }
        }
        return 0;
    }

    public string Id2BillingCode( int id )
    {
        // Returns the billing code of the first matching item, or string.Empty when the id is
        // unknown.
        int iMax = storeItems.Count;
        for (int i = 0; i < iMax; i++)
        {
            if (storeItems[i].id == id )
            {
                return storeItems[i].billingCode;
            }
        }
        return string.Empty;
    }

    public void SetClosePopup()
    {
    }

    public void SetStoreTopClear()
    {
        // GetVipExpRate returns 0 until the next InitFromNetwork sets the rate again.
        storeTopTextRate = 0;
    }
}
