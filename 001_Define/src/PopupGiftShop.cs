/*
 * Runs a gift shop popup that clones one grid row per item-table entry, filters the rows by main
 * tab, and sends a buy request for the selected item. Start wires the three tabs, buy buttons and
 * labels, builds the rows, then selects category 0. Choosing a tab shows the matching rows and
 * auto-selects the one with the smallest range. Choosing a row writes its price into the shared
 * value and isChip fields, which drive the buy labels and the affordability check. A
 * once-per-second coroutine refreshes otherCount and the recipient list, and a purchase closes the
 * popup through a reverse scale tween that destroys it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupGiftShop : MonoBehaviour
{

    /// <summary>
    /// Template row. Start deactivates it after the clones are parented, and each clone is switched
    /// on individually, so only the clones show in the grid.
    /// </summary>
    public GameObject itemPrefab;
    private Transform tfMainTab, tfSubTab;
	
	/// <summary>
	/// Index of the highlighted main tab. Start sets it to -1 so the first SetData(0) is not
	/// swallowed by the no-change check in OnTouchMainTab.
	/// </summary>
	private int selectMainTab;
	
	private UIGrid grid;
	private UIScrollViewEx scrollView;
 	private List<GameObject> MainTabs = new List<GameObject>();
 	private List<GameObject> SubTabs = new List<GameObject>();
 	/// <summary>
 	/// One controller per cloned row, in item-table order. Tab changes toggle their visibility
 	/// instead of rebuilding the rows.
 	/// </summary>
 	private List<GiftshopItemController> listItem = new List<GiftshopItemController>();
    private UILabel lbBuyOne, lbBuyRound, lbBuyRoundDesc;
    /// <summary>
    /// Written together with value by SetBuyBtn: true means chips and false means tickets. It picks
    /// the balance check and the texts of the not-enough prompt.
    /// </summary>
    private bool isChip = true;
    private Transform buyOne, buyRound;

    /// <summary>
    /// 0 means nothing is selected. Both buy handlers refuse ids of 0 or below, and OnTouchItem
    /// skips an id equal to this one.
    /// </summary>
    private int selectedItemId;
    private int defaultItemId;

    /// <summary>
    /// Recipient of a single buy, assigned by OPEN right after instantiation.
    /// </summary>
    private string characterId;

    /// <summary>
    /// Round price is value * (otherCount + 1); listOthers holds the other user ids plus the local
    /// character id and is the recipient list for a round buy.
    /// </summary>
    int otherCount;
    List<string> listOthers;

    void Awake()
	{ 
		Debug.Log("Awake POPUP Giftshop");
	}
	
	// Use this for initialization
	void Start ()
	{
        // OnDestroy clears this registration again.
        if( Main.Inst.uiManager != null )
        {
            Main.Inst.uiManager.SetGiftShop(this);
        }
        selectMainTab = -1;
        // Order matters: the grid must be found before InitItems parents clones under it, and the
        // rows must exist before SetData filters them.
        InitUIComponents();
		itemPrefab.SetActive( false );
		InitItems();	
        SetData(0);
        BackButtonController.Inst.Register(this, OnClick_Exit);
        // Runs until OnClick_Exit calls StopAllCoroutines or the object is destroyed.
        StartCoroutine( UpdateOtherCount() );

        // tracklog
        ValrinorPlatformController.Inst.SendLogBucket( Define.InfoRule.ZINNYLOG_MODECODE.giftshop_mode );
	}	

    /// <summary>
    /// Each second it reloads the count and the id list, then appends the local character. For
    /// example, value 500 with two others gives a round label built from 1500 and a description of
    /// "500 x 3".
    /// </summary>
    IEnumerator UpdateOtherCount()
    {
        while( true )
        {
            yield return new WaitForSeconds(1.0f);
            otherCount = Main.Inst.gameManager.OthersMgr.GetCount();
            listOthers.Clear();
            listOthers = Main.Inst.gameManager.OthersMgr.GetOtherUserIdList();
            listOthers.Add( Main.Inst.gameManager.UserMgr.Get().characterId );
            // While no item is selected, SetBuyBtn hides the round button, so the labels are left
            // alone.
            if( lbBuyRound.gameObject.activeSelf )
            {
                lbBuyRound.text = Define.UIRule.TransValueToString.ToMoney( (long)(value * (otherCount + 1)) ); 
                lbBuyRoundDesc.text = Define.UIRule.TransValueToString.ToMoney( (long)value ) + " x " + (otherCount + 1).ToString();
            }
        }
    }
	
	/// <summary>
	/// Every lookup uses a fixed hierarchy path, so renaming objects in the prefab breaks these
	/// Find calls.
	/// </summary>
	void InitUIComponents()
	{	
		MainTabs.Clear();

		tfMainTab = this.transform.Find("Window/MainTab");
		
		// Tab01 to Tab03 get the keys "0" to "2", which OnTouchMainTab parses back into the tab
		// index.
		for(int i=0; i<3; i++)
        {
            ColliderCheckerForNGUI colliderCheck = tfMainTab.Find("Tab0"+(i+1)).GetComponent<ColliderCheckerForNGUI>();
            colliderCheck.FuncOnTouchList = OnTouchMainTab;
            colliderCheck.SetKey(i.ToString() );

            MainTabs.Add( colliderCheck.gameObject );

		}
				
        scrollView = this.transform.Find("Window/Scroll View").GetComponent<UIScrollViewEx>();
        grid = this.transform.Find("Window/Scroll View/Grid").GetComponent<UIGrid>();

        buyOne = this.transform.Find("Window/Buttons/BuyOne");
        buyRound = this.transform.Find("Window/Buttons/BuyRound");

		UIButton buyBtn1 = buyOne.Find("Btn").GetComponent<UIButton>();
        UIButton buyBtn2 = buyRound.Find("Btn").GetComponent<UIButton>();

        // The delegates bind to the handlers by method name, so renaming OnClickBuyOne or
        // OnClickBuyRound silently breaks the buttons.
        buyBtn1.onClick.Add( new EventDelegate(this, "OnClickBuyOne") );
        buyBtn2.onClick.Add( new EventDelegate(this, "OnClickBuyRound") );

        lbBuyOne = buyOne.Find("Value").GetComponent<UILabel>();
        lbBuyRound = buyRound.Find("Value").GetComponent<UILabel>();
        lbBuyRoundDesc = buyRound.Find("Label").GetComponent<UILabel>();

        // Seeded here so a round price or round buy made before the coroutine's first tick already
        // counts the others and the local character.
        otherCount = Main.Inst.gameManager.OthersMgr.GetCount();
        listOthers = Main.Inst.gameManager.OthersMgr.GetOtherUserIdList();
        listOthers.Add( Main.Inst.gameManager.UserMgr.Get().characterId );
	}
	public void InitItems()
	{
		// Type 99 rows are skipped; every other row becomes one grid entry.
		DB_Item[] array = ISingleton<DBManager>.Inst.GetTable("item").MappingArray<DB_Item>();
		foreach(DB_Item item in array)
		{
            if( item.type == 99 )
                continue;

			GameObject saleObj = (GameObject)GameObject.Instantiate(itemPrefab);
			// For example, range 3 and type 2 give the name "item03_2".
			saleObj.name = string.Format("item{0:00}_{1}", item.range, item.type);
			Util.InitGameObject(saleObj.transform, grid.transform);
			saleObj.SetActive(true);
			GiftshopItemController itemData = saleObj.GetComponent<GiftshopItemController>();
            string _title = ISingleton<LanguageTable>.Inst.Get(string.Format("item:{0}", item.resource));
            string _desc = string.Empty;
            // With a positive chip_gift, the description text is a format string whose {0}
            // receives that chip amount; otherwise it is used as is.
            if( item.chip_gift > 0 )
            {
                _desc = string.Format( ISingleton<LanguageTable>.Inst.Get(string.Format("item:desc_{0}", item.resource)), item.chip_gift );
            }
            else
            {
                _desc = ISingleton<LanguageTable>.Inst.Get(string.Format("item:desc_{0}", item.resource)); // desc
            }
			
            itemData.InitComponents();
			itemData.SetData( item.id, _title, _desc, item.resource, item.chip_purchase, item.ticket_purchase, item.effect_time_sec );
            // A touch on a row calls OnTouchItem, which parses the touch key as an item id.
            itemData.GetCollider().FuncOnTouchList = OnTouchItem;

			// Kept on the controller so SetLists can filter by category and find the smallest
			// range without another table read.
			itemData.category_type = item.category_type;
			itemData.range = item.range;
			listItem.Add(itemData);
		}		
	}
	
	public void SetData(int _category)
	{
        OnTouchMainTab( _category.ToString() );
	}
	
	public void OnTouchMainTab( string key )
	{
        // int.Parse throws on a non-numeric key; keys come from SetKey in InitUIComponents or from
        // SetData.
        int _id = int.Parse( key );
		if( _id == selectMainTab) {
			return; //no change
		}
		
        selectMainTab = _id;
		for( int i=0; i<MainTabs.Count; i++)
		{
			TabController tc = MainTabs[i].GetComponent<TabController>();
			if( i == _id ) {
				tc.SetSelect(true);
			} else {
				tc.SetSelect(false);
			}
		}

        SetLists( _id );
	}
	
	/// <summary>
	/// The rows are filtered by selectMainTab, which OnTouchMainTab sets to the same value just
	/// before this call.
	/// </summary>
	public void SetLists(int id)
	{
        Debug.Log("Set Lists");
        // Clearing the selection first keeps OnTouchItem from treating the default item as a
        // repeat, and leaves the buttons hidden if the category turns out empty.
        SetBuyBtn(0, 0); // no selected item
        selectedItemId = 0;
        defaultItemId = 0;

        // Tab index 0 shows the rows whose category_type is 1.
        int categoryType = selectMainTab + 1;
        int minRange = int.MaxValue;

        int _count = listItem.Count;
        for(int i=0; i<_count; i++)
        {
            if( categoryType == listItem[i].category_type )
            {
                listItem[i].gameObject.SetActive(true);
                // Strict comparison: on equal ranges the first row in table order wins, so ranges
                // 3, 1, 1 pick the first row with range 1.
                if( minRange > listItem[i].range  )
                {
                    minRange = listItem[i].range;
                    defaultItemId = listItem[i].id;
                    // min range item id
                }
            }
            else
            {
                listItem[i].gameObject.SetActive(false);
            }
        }

        ResetScroll();
        // If no row matched, defaultItemId stays 0, which OnTouchItem ignores because it equals
        // selectedItemId, so the buttons stay hidden.
        SetDefaultItem();
	}

    private void ResetScroll()
    {
        scrollView.ResetPosition();
        // Re-laid out after the visibility changes so the shown rows close up from the top.
        grid.Reposition();

        // Backgrounds alternate 0, 1, 0, ... in the order GetChildList returns.
        List<Transform> childs = grid.GetChildList();
        int _idx = 0;
        foreach( Transform child in childs )
        {
            Debug.Log(child.name);
            var tmp = child.GetComponent<GiftshopItemController>() ;
            tmp.SetBg( _idx++ % 2 );
        }
    }

    private void SetDefaultItem()
    {
        // This only checks that any rows exist at all, not that the current category has any.
        if( listItem.Count > 0 )
        {
            OnTouchItem( defaultItemId.ToString() );
        }
        else
        {
            SetBuyBtn(0, 0);   
        }
    }

    // ex, 1 or 2 or ...
    public void OnTouchItem(string key)
    {
        int _id = int.Parse( key );

        // Negative ids are dropped, and so is id 0 while nothing is selected.
        if( _id < 0 || selectedItemId == _id ) return;

        // The price is read from the item table by id each time rather than from the row
        // controller.
        DB_Item row = ISingleton<DBManager>.Inst.GetTable("item").Mapping<DB_Item>(_id);
        if( row == null )
        {
            return;
        }
        else
        {
            foreach( var item in listItem )
            {
                if( item.id == _id )
                {
                    item.SetSelect( true );
                }
                else
                {
                    item.SetSelect( false );
                }
            }
            selectedItemId = _id;
            // A row priced 0 in both currencies hides the buy buttons.
            SetBuyBtn(row.chip_purchase, row.ticket_purchase);
        }
    }

    /// <summary>
    /// Only SetBuyBtn writes it, and SetBuyBtn(0, 0) returns first, so hidden buttons leave the
    /// previous price in place.
    /// </summary>
    private int value; // need chip or ticket

    /// <summary>
    /// A positive chip price wins; otherwise the ticket price is used. For example, chip 0, ticket
    /// 5 and otherCount 2 give single 5, round 15 and the description "5 x 3".
    /// </summary>
    private void SetBuyBtn(int chip, int ticket)
    {
        if( chip == 0 && ticket == 0 )
        {
            buyOne.gameObject.SetActive(false);
            buyRound.gameObject.SetActive(false);
            return;
        }
        else
        {
            buyOne.gameObject.SetActive(true);
            buyRound.gameObject.SetActive(true);
        }

        if( chip > 0 )
        {
            value = chip;
            isChip = true;
            buyOne.Find("PayType/Ticket").gameObject.SetActive(false);
            buyOne.Find("PayType/Chip").gameObject.SetActive(true);

            buyRound.Find("PayType/Ticket").gameObject.SetActive(false);
            buyRound.Find("PayType/Chip").gameObject.SetActive(true);
        }
        else
        {
            value = ticket;
            isChip = false;
            buyOne.Find("PayType/Ticket").gameObject.SetActive(true);
            buyOne.Find("PayType/Chip").gameObject.SetActive(false);

            buyRound.Find("PayType/Ticket").gameObject.SetActive(true);
            buyRound.Find("PayType/Chip").gameObject.SetActive(false);
        }

        lbBuyOne.text = Define.UIRule.TransValueToString.ToMoney( (long)value ); 
        lbBuyRound.text = Define.UIRule.TransValueToString.ToMoney( (long)(value * (otherCount + 1)) ); 

        lbBuyRoundDesc.text = Define.UIRule.TransValueToString.ToMoney( (long)value ) + " x " + (otherCount + 1).ToString();
        

    }

    void OnDestroy()
    {
      if( Main.Inst.uiManager != null )
      {
        Main.Inst.uiManager.SetGiftShop( null );
      }

        BackButtonController.Inst.Unregister(this);
    }

    /// <summary>
    /// The refresh coroutine is stopped before the reverse scale plays, and the tween's finish
    /// callback OnFinished destroys the popup.
    /// </summary>
    public void OnClick_Exit()
    {
        StopAllCoroutines();
        TweenScale comp = this.transform.Find("Window").gameObject.GetComponent<TweenScale>();
        comp.onFinished.Add( 
          new EventDelegate(this, "OnFinished")
           );
        comp.PlayReverse();   
    }
    
    public void OnFinished()
    {
        Debug.Log("Onfinished");

        Destroy( gameObject );
    }

    /// <summary>
    /// Loads the prefab synchronously and places it under the object named "UI Root" with zero
    /// local position and unit scale. It logs an error and returns if the asset is missing.
    /// </summary>
    public static void OPEN( string id )
    {
        GameObject prefab = AssetBundleManager.getAsset<GameObject>("AssetBundles/InGame_Common/UI/PopupGiftShop", "PopupGiftShop", "InGame_Common");  
        if( prefab == null )
        {
            Debug.LogError("AssetBundles/InGame_Common/UI/PopupGiftShop.prefab is not exist");
            return;
        }
        GameObject bgObj = GameObject.Instantiate(prefab) as GameObject;
        bgObj.SetActive(true);
        bgObj.name = "GiftShop";
        bgObj.transform.parent = UnityEngine.GameObject.Find("UI Root").transform;
        bgObj.transform.localPosition = Vector3.zero;
        bgObj.transform.localScale = Vector3.one;

        PopupGiftShop giftshopController = bgObj.GetComponent<PopupGiftShop>();
        giftshopController.characterId = id;
    }

    private bool IsEnoughGoods(bool isSingle)
    {
        // A single buy costs value; a round costs value * (otherCount + 1), so 200 with 4 others
        // is 1000.
        int cost = isSingle ? value : value * (otherCount + 1);
        if( isChip )
            return Main.Inst.gameManager.UserMgr.AvailableUseChip( cost );
        else 
            return Main.Inst.gameManager.UserMgr.AvailableUseTicket( cost );
    }
    
    /// <summary>
    /// Returns true when the user can pay. If not, it shows the package popup and closes the shop
    /// when Util.IsPassedDays reports a day passed for "packagePopupTime". Otherwise it opens a
    /// yes/no prompt whose confirm opens the chip or ticket store, whose close exits the shop, and
    /// which stops the purchase.
    /// </summary>
    private bool CheckNpcCondition(bool isSingle)
    {
        if( IsEnoughGoods(isSingle) == false )
        {
                if( Util.IsPassedDays("packagePopupTime", 1) == true )
                {
                    PackagePopupData.ShowPopup(null);
                    OnClick_Exit();
                }
                else
                {
                    PopupSelect.OPEN( new PopupSelect.PopupSelectParam( 
                        Define.UIRule.SELECT_TYPE.YES_NO, false, true  
                    ){
                        strTitle = ISingleton<LanguageTable>.Inst.Get( isChip?"popup:not_enough_chip_title":"popup:not_enough_ticket_title") ,
                        strDescription = ISingleton<LanguageTable>.Inst.Get( isChip?"popup:not_enough_chip":"popup:not_enough_ticket"),
                        callbackConfirm = ()=>{
                            Helper.LoadingAttacher.ATTACH(null);
                            Main.Inst.storeManager.SetPopupStore(Define.UIRule.POPUPSTOREVIP_TYPE.STORE, true, isChip?Define.UIRule.STORE_TYPE.CHIPS:Define.UIRule.STORE_TYPE.TICKET );
                            NetSender.Inst.Request_StoreList();
                        },
                        callbackAfterClose = ()=>{
                            OnClick_Exit();
                        }
                    });   
                }
            return false;
        }
        return true;
    }

    void OnClickBuyOne()
    {
        if( selectedItemId <= 0 )
        {
            Debug.Log("need selected item! ");
            return;
        }

        if ( CheckNpcCondition(true) )
        {
            // This local list hides the field, so a single buy targets only characterId.
            List<string> listOthers = new List<string>();
            listOthers.Add( characterId );
            NetSender.Inst.Request_BuyGiftshopItem(selectedItemId, Main.Inst.gameManager.currentSlotID, listOthers);
            OnClick_Exit();
        }
        // 1. check enough chip/ticket
        // 2. send to server for buy item
        // 3. send to server for buy item - to others! 
    }

    void OnClickBuyRound()
    {
        if( selectedItemId <= 0 )
        {
            Debug.Log("need selected item! ");
            return;
        }
        
        if( CheckNpcCondition(false) )
        {
            // Uses the field list: the others plus the local character.
            NetSender.Inst.Request_BuyGiftshopItem(selectedItemId, Main.Inst.gameManager.currentSlotID, listOthers);
            OnClick_Exit();
        }
    }
}
