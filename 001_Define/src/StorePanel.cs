/*
 * Builds and drives a two-tab shop list. Init caches the child widgets by path, InitSellItems
 * clones a hidden template row once per store entry into the grid, and SetStoreType records the
 * chosen tab, fills the VIP-tier labels from the user's vip value, then shows only that tab's
 * rows. Switching tabs toggles row visibility instead of rebuilding rows, then lays out the grid
 * again and re-stripes the backgrounds. Init must run before the other methods because it assigns
 * every field they use.
 */
using UnityEngine;
using HighlightingSystem;
using Define;
using System.Collections.Generic;

public class StorePanel : MonoBehaviour
{
	public GameObject		sellitemPrefab				= null;

	/// <summary>
	/// Stays NONE until a tab is chosen, and SetLists does nothing for NONE, so rows built before
	/// then get no tab filtering.
	/// </summary>
	private Define.UIRule.STORE_TYPE		type		= Define.UIRule.STORE_TYPE.NONE;

	//----------------------------------
	// SectionTitle
	//----------------------------------
	public ColliderCheckerForNGUI	vipBtn				= null;

	private TabController	ChipsBtn					= null;
	private TabController	TicketBtn					= null;

	//----------------------------------
	// SectionScroll
	//----------------------------------
	private UIScrollView			scrollView			= null;
	private UIGrid					grid				= null;

	private List<SellItemController> listSellItem		= new List<SellItemController>();

	private int						titlePadding		= 20;
	private UILabel					untilTier			= null;
	private UILabel					nextTier			= null;
	private UILabel					maxLabel			= null;

	private DG_ON_TOUCH				TouchVipBtn			= null;

	private StoreBannerController	bannerCont			= null;

	// Use this for initialization
	void Start () {
	
	}

	public void Init()
	{
		this.ChipsBtn = gameObject.transform.Find("ChipsTab").GetComponent<TabController>();
		this.TicketBtn = gameObject.transform.Find("TicketTab").GetComponent<TabController>();

		this.ChipsBtn.funcTouch = OnTouchChipsBtn;
		this.TicketBtn.funcTouch = OnTouchTicketBtn;

		this.vipBtn = gameObject.transform.Find("VipInfoButton").GetComponent<ColliderCheckerForNGUI>();

		Transform nextTierT = gameObject.transform.Find("NextTier");
		this.untilTier		= nextTierT.Find("Value").		GetComponent<UILabel>();
		this.nextTier		= nextTierT.Find("TierValue").	GetComponent<UILabel>();
		this.maxLabel		= nextTierT.Find("Label").		GetComponent<UILabel>();

		this.scrollView		= gameObject.transform.Find("Scroll View").		GetComponent<UIScrollView>();
		this.grid			= scrollView.transform.Find("Grid").			GetComponent<UIGrid>();
		// The template row sits inside the grid itself, so it is deactivated to keep it out of the
		// visible list. Clones are made from it.
		this.sellitemPrefab = grid.transform.Find("Item").gameObject;
		sellitemPrefab.SetActive(false);

		this.bannerCont		= gameObject.transform.Find("Title/Banner").	GetComponent<StoreBannerController>();

		// Resetting to NONE means the next SetStoreType call always passes its same-type check.
		this.type			= Define.UIRule.STORE_TYPE.NONE;
	}

	public void RescaleScrollView()
	{
		// Only scrollView is checked; grid is assumed to be set whenever scrollView is. Scales are
		// reset to one before the grid is laid out and the scroll position is reset.
		if (this.scrollView != null)
		{
			this.scrollView.transform.localScale = Vector3.one;
			this.grid.transform.localScale = Vector3.one;

			this.grid.Reposition();
			this.scrollView.ResetPosition();
		}
	}

	public void InitSellItems()
	{
		List<Define.InfoRule.StoreItemInfo> storeList = Main.Inst.storeManager.GetStoreList();
		// Rows are built only once. Later calls return here, even if the store list has changed
		// since.
		if (this.listSellItem.Count > 0)
		{
			return;
		}
		
		
		for (int i = 0, max = storeList.Count; i < max; ++i)
		{
			int type	= storeList[i].type;
			int id		= storeList[i].id;

			// Entries with type 4 get no row in either tab.
			if (type == 4)
			{
				continue;
			}
			
			GameObject itemObj = Instantiate(this.sellitemPrefab) as GameObject;
			// The id is padded to three digits, e.g. id 7 gives "Item007".
			itemObj.name = "Item" + id.ToString("000");
			Util.InitGameObject(itemObj.transform, grid.transform);
			SellItemController itemCont = itemObj.GetComponent<SellItemController>();
			itemCont.InitComponents();
			itemCont.SetData(storeList[i]);
			this.listSellItem.Add(itemCont);
		}
		
		SetLists();
	}
	
	private void ResetScroll()
	{
		List<Transform> child = this.grid.GetChildList();
		int bgIdx = 0;
		this.grid.Reposition();
		
		
		foreach (Transform item in child)
		{
			SellItemController itemCont = item.GetComponent<SellItemController>();
			// Backgrounds alternate 0,1,0,1 in child-list order, so each tab switch re-stripes the
			// rows from the top.
			itemCont.SetBg(bgIdx++ % 2);
		}

		this.scrollView.ResetPosition();
	}
	
	
	private void InitStoreChipsData()
	{
		this.ChipsBtn.SetSelect(true);
		this.TicketBtn.SetSelect(false);
		
		foreach (SellItemController item in this.listSellItem)
		{
			// Every kind except CHIP belongs to the ticket tab, which mirrors this test.
			if (item.type == (int)Define.InfoRule.SHOP_TYPE.CHIP)
			{
				item.gameObject.SetActive(true);
			}
			else
			{
				item.gameObject.SetActive(false);
			}
		}
		
		ResetScroll();
	}
	
	private void InitStoreTicketsData()
	{
		this.ChipsBtn.SetSelect(false);
		this.TicketBtn.SetSelect(true);
		
		foreach (SellItemController item in this.listSellItem)
		{
			if (item.type == (int)Define.InfoRule.SHOP_TYPE.CHIP)
			{
				item.gameObject.SetActive(false);
			}
			else
			{
				item.gameObject.SetActive(true);
			}
		}
		
		ResetScroll();
	}

	// Local Func ==================
	private void OnTouchChipsBtn()
	{
		SetStoreType(Define.UIRule.STORE_TYPE.CHIPS);
	}

	private void OnTouchTicketBtn()
	{
		SetStoreType(Define.UIRule.STORE_TYPE.TICKET);
	}

	public void SetStoreType(Define.UIRule.STORE_TYPE storeType)
	{
		// Tapping the tab that is already selected does nothing; the VIP labels are not refreshed
		// either.
		if (this.type == storeType)
		{
			return;
		}

		this.type = storeType;


		Define.InfoRule.UserInfo user = Main.GetInstance().gameManager.UserMgr.Get();
		int vip = user.vip;
		// For example, vip 3 shows the points still needed and a next-tier label formatted with 4.
		if (vip < 10)
		{
			this.maxLabel.gameObject.SetActive(false);
			this.untilTier.text = string.Format(ISingleton<LanguageTable>.Inst.Get("common:pts"), Main.Inst.gameManager.GetRequireNextPoint());;
			this.nextTier.text	= string.Format(ISingleton<LanguageTable>.Inst.Get("store:nexttier"), vip + 1);
		}
		else
		{
			this.untilTier.gameObject.SetActive(false);
			this.nextTier.gameObject.SetActive(false);
			this.maxLabel.gameObject.SetActive(true);
			// Only 10 (the top tier) and 99 (VIP experience) are expected from this point on.
			if (vip == 10)
			{
				this.maxLabel.text = ISingleton<LanguageTable>.Inst.Get("store:maxtier");
			}
			else if (vip == 99)
			{
				this.maxLabel.text = ISingleton<LanguageTable>.Inst.Get("store:vipexperience");
			}
			else
			{
				// Any other value logs an error and returns before SetLists. The type field has
				// already been updated, so a later call with the same tab is skipped.
				Debug.LogError("DB VIP ERROR! : " + (vip + 1));
				return;
			}
		}

		SetLists();
	}

	private void SetLists()
	{
		// NONE and any other value match no case and leave the rows unchanged.
		switch (type)
		{

		case Define.UIRule.STORE_TYPE.CHIPS:InitStoreChipsData();break;
		case Define.UIRule.STORE_TYPE.TICKET:InitStoreTicketsData();break;

		}
	}

	public void SetActive(bool active)
	{
		this.gameObject.SetActive(active);
	}


}
