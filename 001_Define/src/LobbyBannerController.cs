/*
 * Builds a paged lobby banner carousel with page dots. Init loads two page prefabs from an asset
 * bundle, asks bannerManager for each page and places one page object per page, side by side at
 * multiples of the view width. A page with three banners uses the Type1 layout (one big banner,
 * two small), and a page with four uses Type2; pages with other counts add nothing.
 * OnCenterCallback reads the centred page's object name back as its number to recolor the dots, so
 * page names must be plain 1-based numbers. Init runs when a "lobbyentrance" network message
 * carries data, right after the layout is loaded.
 */
#region  using Namespaces.
using UnityEngine;
using Define;
#endregion


public class LobbyBannerController : GameBehaviour
{
    #region Serialize Fields.
    public UIScrollView ScrollView = null;
    public UIWrapContent WrapContent = null;
    public GameObject PageDots = null;

    public Transform btnLeft;
    public Transform btnRight;
    #endregion

    #region Member Variables.
    /// <summary>
    /// Filled by BuildPageDots and indexed by page number minus one.
    /// </summary>
    private UISprite[] SprPageDot = null;

    private GameObject prefabBig = null;
    private GameObject prefabSmall = null;
    private Vector2 scrollViewSize;
    #endregion

    #region Local Variables.
    private int totalPage = 0;
    /// <summary>
    /// Page numbers are 1-based, matching the object names set in AddBanner.
    /// </summary>
    private int currentPage = 1;
    #endregion

    #region Properties.
    // Simgleton.
    public static LobbyBannerController Inst = null;
    #endregion

    #region Overrided Methods.
    protected override void Awake()
    {
        base.Awake();

        // Sets the static Inst, so the most recently awakened instance is the one others reach.
        Inst = this;
    }

    void Start()
    {
        WrapContent.GetComponent<UICenterOnChild>().onCenter = OnCenterCallback;
        // The panel's view size serves as the page width, both for placing pages and for the arrow
        // buttons.
        scrollViewSize = ScrollView.gameObject.GetComponent<UIPanel>().GetViewSize();

        // Uses the width-to-height ratio. For example, 768x1024 gives 0.75, so the arrows move to
        // ±670. Ratios from 0.625 up to but not including 0.75 use ±643, and narrower screens keep
        // the prefab positions.
        float rate = (float)Screen.width / (float)Screen.height;
        Debug.Log(string.Format("{0}x{1} ({2})", Screen.width, Screen.height, rate));
        if (rate >= 0.75f)
        {
            Vector3 localpos = btnLeft.localPosition;
            btnLeft.localPosition = new Vector3(-670f, localpos.y, localpos.z);
            localpos = btnRight.localPosition;
            btnRight.localPosition = new Vector3(670f, localpos.y, localpos.z);
        }
        else if (rate >= 0.625f)
        {
            Vector3 localpos = btnLeft.localPosition;
            btnLeft.localPosition = new Vector3(-643f, localpos.y, localpos.z);
            localpos = btnRight.localPosition;
            btnRight.localPosition = new Vector3(643f, localpos.y, localpos.z);
        }
    }
    #endregion
    public void OnCenterCallback(GameObject obj)
    {
        if (obj == null)
            return;

        // Comparing as strings skips pages that are already current. Convert.ToInt32 throws on a
        // name that is not numeric.
        if (currentPage.ToString() != obj.name)
        {
            currentPage = System.Convert.ToInt32(obj.name);
            Color _colorOn = Util.Color(244, 182, 14, 255);
            Color _colorOff = Util.Color(89, 84, 118, 255);

            for (int iii = 0; iii < totalPage; ++iii)
            {
                // With currentPage 2, only dot index 1 gets the on color.
                SprPageDot[iii].color = (iii == (currentPage - 1)) ? _colorOn : _colorOff;
            }
        }
    }

    void AddBanner(int page, Define.InfoRule.SlotBannerInfo[] bannerInPage)
    {
        int cnt = bannerInPage.Length;
        if (cnt == 3)
        {
            GameObject list = Util.Instantiate(prefabBig, WrapContent.gameObject);
            // Places pages one view width apart. With a width of 1280, page 3 sits at x=2560.
            list.transform.localPosition = new Vector3((page - 1) * scrollViewSize.x, 0, 0);
            list.SetActive(true);
            list.name = page.ToString();

            COM_LobbyBanner[] _arrSlot = new COM_LobbyBanner[3];

            // Index 0 always uses the big banner row. Indices 1 and 2 pick the Vip or Normal child
            // according to that slot's isVip.
            Define.InfoRule.LobbyAllSlot slotDataSmall1 = ISingleton<LobbyAllSlotManager>.Inst.Get(bannerInPage[1].slotId);
            Define.InfoRule.LobbyAllSlot slotDataSmall2 = ISingleton<LobbyAllSlotManager>.Inst.Get(bannerInPage[2].slotId);

            _arrSlot[0] = list.transform.FindChild("Banner_Big/Row").gameObject.GetComponent<COM_LobbyBanner>();
            _arrSlot[1] = list.transform.FindChild((slotDataSmall1.isVip)? "Banner_Small/Row1/Vip" : "Banner_Small/Row1/Normal").gameObject.GetComponent<COM_LobbyBanner>();
            _arrSlot[2] = list.transform.FindChild((slotDataSmall2.isVip)? "Banner_Small/Row2/Vip" : "Banner_Small/Row2/Normal").gameObject.GetComponent<COM_LobbyBanner>();

            for (int i = 0; i < 3; ++i)
            {
                _arrSlot[i].gameObject.SetActive(true);
                // Banners of both sizes load through LoadSlot without a size argument, unlike the
                // list rows in the all-slot window.
                Attach_BigBanner(_arrSlot[i], bannerInPage[i]);
            }
        }
        else if (cnt == 4)
        {
            GameObject list = Util.Instantiate(prefabSmall, WrapContent.gameObject);
            list.transform.localPosition = new Vector3((page - 1) * scrollViewSize.x, 0, 0);
            list.SetActive(true);
            list.name = page.ToString();
            
            COM_LobbyBanner[] _arrSlot = new COM_LobbyBanner[4];

            Define.InfoRule.LobbyAllSlot slotDataSmall1 = ISingleton<LobbyAllSlotManager>.Inst.Get(bannerInPage[0].slotId);
            Define.InfoRule.LobbyAllSlot slotDataSmall2 = ISingleton<LobbyAllSlotManager>.Inst.Get(bannerInPage[1].slotId);
            Define.InfoRule.LobbyAllSlot slotDataSmall3 = ISingleton<LobbyAllSlotManager>.Inst.Get(bannerInPage[2].slotId);
            Define.InfoRule.LobbyAllSlot slotDataSmall4 = ISingleton<LobbyAllSlotManager>.Inst.Get(bannerInPage[3].slotId);

            _arrSlot[0] = list.transform.FindChild((slotDataSmall1.isVip)? "Banner_Small1/Row1/Vip" : "Banner_Small1/Row1/Normal").gameObject.GetComponent<COM_LobbyBanner>();
            _arrSlot[1] = list.transform.FindChild((slotDataSmall2.isVip)? "Banner_Small1/Row2/Vip" : "Banner_Small1/Row2/Normal").gameObject.GetComponent<COM_LobbyBanner>();
            _arrSlot[2] = list.transform.FindChild((slotDataSmall3.isVip)? "Banner_Small2/Row1/Vip" : "Banner_Small2/Row1/Normal").gameObject.GetComponent<COM_LobbyBanner>();
            _arrSlot[3] = list.transform.FindChild((slotDataSmall4.isVip)? "Banner_Small2/Row2/Vip" : "Banner_Small2/Row2/Normal").gameObject.GetComponent<COM_LobbyBanner>();

            for (int i = 0; i < 4; ++i)
            {
                _arrSlot[i].gameObject.SetActive(true);
                Attach_BigBanner(_arrSlot[i], bannerInPage[i]);
            }
        }
    }

    private void Attach_BigBanner(COM_LobbyBanner com, Define.InfoRule.SlotBannerInfo info)
    {
        com.LoadSlot(info);
    }

    private void Attach_SmallBanner(COM_LobbyBanner com, Define.InfoRule.SlotBannerInfo info)
    {
        com.LoadSlot(info);
    }

    public void Init()
    {
        // The prefabs are cached after the first load, so repeated Init calls reuse them.
        if (prefabBig == null)
            prefabBig = AssetBundleManager.getAsset<GameObject>("AssetBundles/Lobby_Common/Prefab/Prefab_Banner_Type1", "Prefab_Banner_Type1", "Lobby_Common");
        if (prefabSmall == null)
            prefabSmall = AssetBundleManager.getAsset<GameObject>("AssetBundles/Lobby_Common/Prefab/Prefab_Banner_Type2", "Prefab_Banner_Type2", "Lobby_Common");

        totalPage = Main.Inst.bannerManager.GetPageCount();
        for (int i = 0; i < totalPage; i++)
        {
            // Pages are requested by 1-based number, and the same number is used for the page's
            // position and name.
            Define.InfoRule.SlotBannerInfoPage _page = Main.Inst.bannerManager.GetPage(i + 1);
            AddBanner(i + 1, _page.bannerInfo);
        }
        // Runs once after every page has been added, so the wrap content orders all of them
        // together.
        WrapContent.SortBasedOnScrollMovement();     

        BuildPageDots();
    }
    public void BuildPageDots()
    {
        int pageDotOffset = 32;
        GameObject nodeOn = PageDots.transform.FindChild("Page_on").gameObject;
        GameObject nodeOff = PageDots.transform.FindChild("Page_off").gameObject;

        Vector3 parentPos = nodeOn.transform.localPosition;

        SprPageDot = new UISprite[totalPage];
        // Centres the dots around x=0. With 4 pages: -32*2+16=-48, which gives -48, -16, 16 and
        // 48. With 3 pages: -32, which gives -32, 0 and 32.
        int startPos = (-pageDotOffset) * (totalPage / 2) + ((totalPage % 2 == 0)? (pageDotOffset / 2) : 0);
        for (int i = 0; i < totalPage; ++i)
        {
            int x = startPos + i * (pageDotOffset);

            // Only the first dot is copied from the on node, matching currentPage starting at 1.
            GameObject _p = (i == 0) ? Util.Instantiate(nodeOn, null) : Util.Instantiate(nodeOff, null);
            _p.transform.localPosition = new Vector3(x, parentPos.y, parentPos.z);
            _p.SetActive(true);
            SprPageDot[i] = _p.GetComponent<UISprite>();
        }
    }

    public override void OnReceiveNetwork(Param param)
    {
        if (param.netData.key == "lobbyentrance" && param.netData.N != null)
        {
            // The layout load and rebuild run through Util.DelayAction with zero delay rather than
            // inline in the handler.
            Util.DelayAction(this, 0, () =>
            {
                Main.GetInstance().bannerManager.Load(param.netData.N["lobbyLayout"]);
                Init();
            });
        }
    }

    public void OnClick_MoveLeft()
    {
        // Shifting the panel one page width to the right shows the previous page. After 0.1
        // seconds, Recenter snaps to the nearest page.
        Vector3 moveVec = ScrollView.gameObject.transform.localPosition + new Vector3(scrollViewSize.x, 0f, 0f);
        SpringPanel.Begin(ScrollView.gameObject, moveVec, 8f);
        Util.DelayAction(this, 0.1F, () =>
        {
            ScrollView.centerOnChild.Recenter();
        });        
    }

    public void OnClick_MoveRight()
    {
        // Same as OnClick_MoveLeft, but shifting left to show the next page.
        Vector3 moveVec = ScrollView.gameObject.transform.localPosition - new Vector3(scrollViewSize.x, 0f, 0f);
        SpringPanel.Begin(ScrollView.gameObject, moveVec, 8f);
        Util.DelayAction(this, 0.1F, () =>
        {
            ScrollView.centerOnChild.Recenter();
        });
    }
}
