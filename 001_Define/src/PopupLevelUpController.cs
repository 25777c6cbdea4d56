/*
 * Shows a level-up reward popup. OPEN rejects levels below 1, then loads the prefab
 * asynchronously, parents it under the UI root and calls Init. Init fills the level, reward and
 * item views, logs tracking events and asks the popup scheduler to show. Closing is gated by a
 * time window and a named lock, plays a close animation, and OnFinishCloseAnim advances the
 * scheduler and destroys the popup.
 */
using UnityEngine;
using System.Collections;

public class PopupLevelUpController : MonoBehaviour
{
    private const string faceBookShareTitle = "facebook:levelUpShare_title";
    private const string faceBookShareDesc = "facebook:levelUpShare_desc";

    /// <summary>
    /// Live instances: Awake increments it, OnDestroy decrements it with a floor of 0, and IS_OPEN
    /// reports whether it is above 0.
    /// </summary>
    private static int COUNT = 0;

    [SerializeField] private UILabel lbLevel;
    [SerializeField] private UILabel lbRewardCnt;
    [SerializeField] private UILabel lbItem;
    [SerializeField] private UISprite imgCollection;
    [SerializeField] private UISprite spReward;
    [SerializeField] private Animator animator;

    [SerializeField]
    private UIButton Closebtn, ShareBtn;

    private int level;
    private bool bClose;
    /// <summary>
    /// Absolute realtimeSinceStartup value before which OnClick_Exit does nothing.
    /// </summary>
    private float closeAvailableTime;

    /// <summary>
    /// Reward texts that OnClickShare inserts into the share caption.
    /// </summary>
    private string rewardValue1, rewardValue2;

    public struct InitData
    {
        public int nLevel;                         //! 레벨
        public int itemId;              //! 지급된 아이템 Id
        public int itemCount;           //! 지급된 아이템 개수
        public int vipTier;                 // 지급된 아이템 vip티어(X)
        public float availableCloseTime;    //! 닫기 입력이 작동하는 최소한의 시간
        public Define.UIRule.LEVELUP_REWARD_TYPE rewardType;

        public int rewardCnt; // chip of ticket

        /// <summary>
        /// Parameters come in the order level, reward type, reward count, item, count, tier, close
        /// time, matching what OPEN forwards to Init.
        /// </summary>
        public InitData(int level, Define.UIRule.LEVELUP_REWARD_TYPE rewardType, int rewardCnt, int itemId, int itemCount, int vipTier, float availableCloseTime)
        {
            this.nLevel = level;
            this.itemId = itemId;
            this.itemCount = itemCount;
            this.availableCloseTime = availableCloseTime;
            this.vipTier = vipTier;
            this.rewardType = rewardType;
            this.rewardCnt = rewardCnt;
        }
    }

	private void Awake() 
	{ 
        COUNT++;
        bClose = false;
        // The back button routes to OnClick_Exit, so it obeys the same close window and lock.
        BackButtonController.Inst.Register(this, OnClick_Exit);
	}

    private void Start()
    {
        AudioCommonManager.Inst.PlayAudio(AUDIO_ID.LEVELUP, false, false);
    }

    public void Init(int level, Define.UIRule.LEVELUP_REWARD_TYPE rewardType, int rewardCnt, int itemId, int itemCount, int vipTier, float closeTime )
    {
        this.level = level;
        // closeTime is relative seconds: 1.5 at realtime 100 blocks closing until 101.5.
        closeAvailableTime = Time.realtimeSinceStartup + closeTime;
        lbLevel.text = level.ToString();

        // Any reward type other than CHIP is shown and logged as tickets.
        if( rewardType == Define.UIRule.LEVELUP_REWARD_TYPE.CHIP )
        {
          spReward.spriteName = "LevelUP_Chip";

          ISingleton<TrackLogManager>.Inst.LevelAchieved ( level );
          ISingleton<TrackLogManager>.Inst.ChipAcq ( rewardCnt.ToString(), "levelup", string.Empty );

          rewardValue1 = string.Format("{0} {1}",rewardCnt.ToString(), ISingleton<LanguageTable>.Inst.Get("common:chip") );
        }
        else
        {
          spReward.spriteName = "LevelUp_Ticket";

          ISingleton<TrackLogManager>.Inst.LevelAchieved ( level );
          ISingleton<TrackLogManager>.Inst.TicketAcq ( rewardCnt.ToString(), "levelup", string.Empty );

          rewardValue1 = string.Format("{0} {1}",rewardCnt.ToString(), ISingleton<LanguageTable>.Inst.Get("common:ticket") );
        }
        lbRewardCnt.text = "+" + Define.UIRule.TransValueToString.ToMoney( rewardCnt.ToString() );

        // item setting
        DB_Item itemObj = ISingleton<DBManager>.Inst.GetTable("item").Mapping<DB_Item>(itemId);
        // The item's resource name serves both as the sprite name and as the suffix of the
        // language key.
        imgCollection.spriteName = itemObj.resource;
        lbItem.text = "+" + itemCount;

        rewardValue2 = ISingleton<LanguageTable>.Inst.Get( string.Format("item:{0}",itemObj.resource) );
        
        Main.Inst.popupScheduler.RequestShow ();

        // Each Init call adds another click delegate to the close button.
        Closebtn.onClick.Add ( new EventDelegate( this, "OnClick_Exit" ) );
    }

    /// <summary>
    /// Starts the close animation after closeTime seconds unless StopAllCoroutines in OnClick_Exit
    /// cancels it first.
    /// </summary>
    IEnumerator CloseTimer(float closeTime)
    {
        yield return new WaitForSeconds( closeTime );
        BeforeClose();
    }

    int GetVipLevelUpTicket( int vipTier )
    {
        // Returns the tier row's levelup_ticket, or 0 with a warning when the row is missing.
        DB_VipTier tableVipTier = ISingleton<DBManager>.Inst.GetTable("vip_tier").Mapping<DB_VipTier>( DBTools.VipTier2ID(vipTier) );
        if( tableVipTier == null )
        {
            Debug.LogWarning("DB VipTier Error!");
            return 0;
        }
        return tableVipTier.levelup_ticket;
    }

    public void OnClick_Exit()
    {
      if( Time.realtimeSinceStartup < closeAvailableTime ) return;
      BackButtonController.Inst.Pause();
      StopAllCoroutines();
      // Only the first caller to take the "popuplevelup" lock proceeds; OnDestroy unlocks it and
      // resumes the back button paused just above.
      if( !Helper.LockExecute.LOCK("popuplevelup", -1) ) return;

      BeforeClose();
	}
    
    public void OnClickShare()
    {
        string title = ISingleton<LanguageTable>.Inst.Get(faceBookShareTitle, faceBookShareTitle);
        // The caption format receives the user name, rewardValue1 and rewardValue2; the popup
        // closes only when the share reports success.
        string caption = string.Format( ISingleton<LanguageTable>.Inst.Get(faceBookShareDesc, faceBookShareDesc), 
            Main.Inst.gameManager.UserMgr.Get().name, rewardValue1, rewardValue2 );

        SocialFacebook.Inst.ShareLink ( "https://www.facebook.com/ExampleGamePage", "level_up", title, caption,
        (bool isSuccess) => 
        { 
            if( isSuccess ) OnClick_Exit(); 
        });
    }

    void OnDestroy()
    {
        COUNT = Mathf.Max ( 0, COUNT-1 );

        BackButtonController.Inst.Resume();

        BackButtonController.Inst.Unregister(this);
        Helper.LockExecute.UNLOCK("popuplevelup");
    }

    private void BeforeClose()
	{
    // Restarts the close animation from its beginning.
    animator.Play("Popup_LevelUp3", -1, 0);
	}

    public void OnFinishCloseAnim()
    {
        // The scheduler is advanced before the object is destroyed, so the next queued popup can
        // follow.
        Main.Inst.popupScheduler.ShowNext();

        BackButtonController.Inst.Unregister(this);

        Destroy(gameObject);

        Debug.Log("PopupLevelUpController::Close");
    }   

    /// <summary>
    /// Returns true as soon as the async load is requested, before the popup exists. param must be
    /// a boxed InitData, or the cast throws.
    /// </summary>
    public static bool OPEN ( object param )
	{
        var data = (InitData)param;
      // Popup_LevelUp
        if( data.nLevel < 1 ) 
            return false;   // Popup Worning!

      AssetBundleManager.getAssetAsync<GameObject>( Main.Inst, "AssetBundles/InGame_Common/UI/Popup_LevelUp", "Popup_LevelUp", "InGame_Common", (prefab) =>
      {
  			GameObject levelupObj = GameObject.Instantiate(prefab) as GameObject;
  			levelupObj.SetActive(true);
        levelupObj.name = "LevelUp";

        levelupObj.transform.parent = UnityEngine.GameObject.Find ( "UI Root" ).transform;
        levelupObj.transform.localPosition = Vector3.zero;
        levelupObj.transform.localScale = Vector3.one;

        PopupLevelUpController popupScript = levelupObj.GetComponent<PopupLevelUpController>();
        popupScript.Init(data.nLevel, data.rewardType, data.rewardCnt, data.itemId, data.itemCount, data.vipTier, data.availableCloseTime );
      } );
	  	return true;
	}

    public static bool IS_OPEN()
    {
        return COUNT == 0 ? false : true;
    }
}
