/*
 * Builds the lobby's friend grid once the lobby scene has loaded. It parks itself off-screen,
 * sends the lobby entrance and store requests, and waits until both responses are counted. It then
 * creates a friends button cell and the first page of lobby users, and moves back into place.
 * Cells come from cached asset bundle prefabs through ICOM_Cell, with clicks routed back to
 * OnClick. Users appended later by scrolling are non-static and are removed on each re-enable.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Define;
using InfoRule = Define.InfoRule;
using Lobby.LuckyBox;

public class COM_LobbyContents : GameBehaviour
{
    public UIGrid GridUsers;

	private List<CellInfo> cellList = new List<CellInfo>();
	private bool isLobbyEntered = false;
	
	/// <summary>
	/// Counts the extra user pages loaded by scrolling. COM_LobbyContents_ScrollEvent reads and
	/// increments it, and LoadUsers and OnEnable reset it.
	/// </summary>
	public static int FriendRequestCount = 0;
	/// <summary>
	/// Number of friend cells appended, which also decides each new cell's grid coordinates.
	/// </summary>
	private int friendCount = 0;
	public int FriendCount
	{
		get { return friendCount; }
	}
	
	private GameObject luckyBoxContentInstance = null;
	
	/// <summary>
	/// Each counted network response increments this, and Wait_LobbyEnterance continues once it
	/// reaches responseEndCount.
	/// </summary>
	private int responseCount = 0;
	private int responseEndCount = 0;
	
	private static Action atv = null;
	
	/// <summary>
	/// Prefabs are keyed by cell type name, so each asset is fetched only once.
	/// </summary>
	private Dictionary<string, GameObject> cachedPrefab = new Dictionary<string, GameObject>();
	private Vector3 savedLocalPosition = Vector3.one;
	
	protected override void Awake()
	{
		base.Awake() ;
		
		// The position is saved so that Wait_LobbyEnterance can restore it after both responses
		// arrive.
		savedLocalPosition = gameObject.transform.localPosition;
		gameObject.transform.localPosition = new Vector3(savedLocalPosition.x +10000, savedLocalPosition.y, savedLocalPosition.z); //자꾸 scale처리뒤 제자리로 오곤해서 강제로 우측으로 보낸다
	}
	
	void Start()
	{
		Main.WaitAttach(this, Init);
	}
	
	private void Init()
	{
		StartCoroutine(Wait_LobbyEnterance());
	}
	
	private IEnumerator Wait_LobbyEnterance()
	{
		while (SceneLobby.isLoadDone == false)
			yield return new WaitForSeconds(0.1f);
		
		responseCount = 0;
		responseEndCount = 2;		// lobbyentrance, getstore
		NetSender.Inst.Request_LobbyEntrance();
		NetSender.Inst.Request_StoreList();
		
		// Polls every 0.1 s. A getstore reply counts only when it carries data.
		while (responseCount < responseEndCount)
			yield return new WaitForSeconds(0.1f);

		LoadUsers();
		gameObject.transform.localPosition = savedLocalPosition;
		Trigger("OnLobbyReady", 1);
	}

	// 로비 유저 정보 요청
	IEnumerator Request_LobbyUsers()
	{
		// Runs 30 seconds after lobby entrance and again after each later enable.
		yield return new WaitForSeconds(30);
		NetSender.Inst.Request_RecentData();
	}

	public override void OnReceiveNetwork( Param param )
	{
		if (param.netData.key == "lobbyentrance")
		{
			Debug.Log(param.netData.N["lobbyPlayers"]);
			LobbyUserManager.Inst.Load( param.netData.N["lobbyPlayers"] ) ;
			Trigger("OnUpdateLobbyUser") ;
			StartCoroutine(Request_LobbyUsers());
			isLobbyEntered = true;
			responseCount++;
			
			// An isDailyChips value of 1 opens the daily spin window.
			if (Main.Inst.gameManager.UserMgr.Get().isDailyChips == 1) // 날짜 바뀜으로 인한 데일리 스핀(캐쉬지급)
			{
				LobbyWindowController.OPEN( LOBBY_WINDOW.DailySpin );
			}
			
			Main.Inst.gameManager.CheckVipExperience();
		}
		else if (param.netData.key == "getstore")
		{
			Helper.LoadingAttacher.DEATTACH(null);
			
			if (param.netData.N != null)
			{
				Main.Inst.storeManager.InitFromNetwork(param.netData.N);
				responseCount++;
			}
		}
	}
	
	private void LoadUsers()
	{
		friendCount = 0;
		FriendRequestCount = 0;
		
		GameObject instBtn = CreateCell(BuildCellInfo("Button_1x1", "FriendButton", 0, 0, 0, "button_middle_friends"));
		// The new-icon mark shows when any character invite requests are pending.
		instBtn.GetComponent<COM_Cell_Button>().SetNewIcon(Main.Inst.gameManager.UserMgr.Get().characterInviteRequestCount > 0 ? true : false);
		
		InfoRule.SimpleUserInfo[] users = LobbyUserManager.Inst.GetList( 1 ) ;
		
		foreach(InfoRule.SimpleUserInfo info in users)
		{
			AppendFriend(info, true);
		}
	}
	
	void OnEnable()
	{
		// Removes only the cells added by scrolling. friendCount drops by that number so new
		// coordinates continue after the static cells.
		int diff = RemoveFriendCell();
		if (diff > 0)
		{
			friendCount -= diff;
			FriendRequestCount = 0;
			gameObject.GetComponent<UIWidget>().height = 0; //테이블 높이 초기화  
			gameObject.GetComponent<UIDragScrollView>().scrollView.ResetPosition();
		}

		if (isLobbyEntered)
		{
			StartCoroutine(Request_LobbyUsers());
		}
	}
	
	public GameObject AppendFriend(InfoRule.SimpleUserInfo user, bool isStaticFriend = false)
	{
		friendCount++;
		
		// The counter is already incremented; for example, the fifth friend gives x 1 and y 1.
		int x = friendCount % 4;
		int y = 0 + (friendCount / 4);
		
		CellInfo ci = BuildCellInfo("FriendPhoto_1x1", "FriendFrame", user.idx, x, y, user.photo, user.name);
		GameObject inst = CreateCell(ci);
		
		cellList.Add(ci);
		inst.GetComponent<COM_Cell_FriendPanel>().IsStaticFriend = isStaticFriend;
		
		GridUsers.Reposition();
		
		return inst;
	}

	private CellInfo BuildCellInfo(string cellType, string clickType, int clickParam, int x, int y, string resourceName, string labelText = "")
	{
		CellInfo cell = new CellInfo();
		cell.x = x;
		cell.y = y;
		// Enum.Parse needs an exact enum member name and throws ArgumentException otherwise.
		cell.cellType = (ICOM_Cell.CellType)System.Enum.Parse(typeof(ICOM_Cell.CellType), cellType);
		cell.bandType = ICOM_Cell.BandType.None;
		cell.eventType = ICOM_Cell.EventType.None;
		cell.clickType = (ICOM_Cell.ClickType)System.Enum.Parse(typeof(ICOM_Cell.ClickType), clickType);
		cell.clickParam = clickParam;
		cell.labelText = labelText;
		cell.resourceName = resourceName;
		
		return cell;
	}
	
	private GameObject CreateCell(CellInfo cell)
	{
		GameObject prefab = null;

		string cellTypeStr = cell.cellType.ToString();
		if (cachedPrefab.TryGetValue(cellTypeStr, out prefab) == false)
		{
			prefab = AssetBundleManager.getAsset<GameObject>("AssetBundles/Lobby_Common/UI/Cell_" + cellTypeStr, "Cell_" + cellTypeStr, "Lobby_Common");
			cachedPrefab.Add(cellTypeStr, prefab);
		}
		
		GameObject inst = (GameObject)GameObject.Instantiate(prefab);
		inst.transform.parent = GridUsers.transform;
		inst.transform.localPosition = Vector3.zero;
		inst.transform.localRotation = Quaternion.identity;
		inst.transform.localScale = Vector3.one;
		
		ICOM_Cell cellData = inst.gameObject.GetComponent<ICOM_Cell>();
		cellData.SetCellType(cell.cellType);
		cellData.SetButtonImage(cell.resourceName);
		cellData.SetBand(cell.bandType);
		// The event duration is 3 hours (10800 seconds), passed together with event type None.
		cellData.SetEvent(cell.eventType, 3*60*60);
		cellData.SetText(cell.labelText);
		cellData.SetClickDelegate(OnClick, cell.clickType, cell.clickParam);
		inst.gameObject.SetActive(true);
		
		return inst;
	}
	
	private void UpdateCell(GameObject obj, CellInfo cell)
	{
		ICOM_Cell cellData = obj.gameObject.GetComponent<ICOM_Cell>();
		cellData.SetButtonImage(cell.resourceName);
		cellData.SetBand(cell.bandType);
		cellData.SetEvent(cell.eventType, 3 * 60 * 60);
		cellData.SetText(cell.labelText);
		cellData.SetClickDelegate(OnClick, cell.clickType, cell.clickParam);
	}
	
	/// <summary>
	/// Destroys every child cell of type T and returns how many it destroyed.
	/// </summary>
	private int RemoveCell<T>() where T : ICOM_Cell
	{
		int diff = 0;
		T[] cells = gameObject.GetComponentsInChildren<T>();
		foreach (T cell in cells)
		{
			Destroy(cell.gameObject);
			diff++;
		}
        return diff;
	}
	
	private int RemoveFriendCell()
	{
		int diff = 0;
		COM_Cell_FriendPanel[] cells = gameObject.GetComponentsInChildren<COM_Cell_FriendPanel>();
		foreach (COM_Cell_FriendPanel cell in cells)
		{
			if(cell.IsStaticFriend == false)
			{
				Destroy(cell.gameObject);
				diff++;
			}
		}
		return diff;
	}
	
	private void OnClick() {}
	/// <summary>
	/// Cells get this two-argument overload as their click delegate. For a friend frame, paramId is
	/// the user idx, and an unknown idx opens nothing.
	/// </summary>
	private void OnClick(ICOM_Cell.ClickType type, int paramId)
	{
		if (type == ICOM_Cell.ClickType.FriendButton)
		{
			Debug.Log("FriendButton");
			Main.FadeCall(delegate()
			{
				LobbyWindowController.OPEN(LOBBY_WINDOW.Friends);
			});
		}
		else if (type == ICOM_Cell.ClickType.FriendFrame)
		{
			Debug.Log("FriendFrame");
			InfoRule.SimpleUserInfo info = LobbyUserManager.Inst.Get(paramId);
	
			if(info != null)
				ProfileController.SHOW(ProfileController.Type.OtherInfo, info.characterId);
		}
	}
	
	public void OnClick_AllSlots()
	{
		// The click is dropped when the shared lobby_buttons lock cannot be taken.
		if( !Helper.LockExecute.LOCK("lobby_buttons", 1) )
		{
			return ;
		}
	}
	
    	public void OnClick_LuckyBox()
	{
		LuckyBoxPopupData.ShowLuckyBox();
	}
	
	public void OnClick_FreeChips()
	{
		if( !Helper.LockExecute.LOCK("lobby_buttons", 1) )
		{
			return ;
		}
		
		Helper.LoadingAttacher.ATTACH(null);
		NetSender.Inst.Request_LobbyFreeChips();
	}
	
	public void OnClick_RewardCenter()
	{
	}
	
	/// <summary>
	/// Plain description passed from BuildCellInfo to CreateCell and UpdateCell.
	/// </summary>
	private class CellInfo
	{
		public int x;
		public int y;
		public ICOM_Cell.CellType cellType;
		public ICOM_Cell.BandType bandType;
		public ICOM_Cell.EventType eventType;
		public ICOM_Cell.ClickType clickType;
		public int clickParam;
		public string resourceName;
		public string labelText;
	}
}
