/*
 * Builds the scrollable mission lists of the lobby mission popup. MissionPanel waits for the
 * popup's opening scale tween before it acts. On each ChangeType it loads the item prefab
 * asynchronously. It then hides and detaches the previous tab's items, resizes the background and
 * clip area for the new tab, and builds that tab's items only once, caching them per category in
 * itemList. MissionTabPanel builds one inspector-chosen category once in Start through a
 * coroutine, with no tab switching. ProgressBar, StarController, StepReward and ToggleButton are
 * small display components: a "current / max" bar, a star row, a reward row and a tab button with
 * pressed and unpressed object sets.
 */
namespace Lobby.UpperMenuBar.Mission {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class MissionPanel : MonoBehaviour {
        [SerializeField]
        private TweenScale tween;
        [SerializeField]
        private UISprite background;
        [SerializeField]
        private UIScrollView scrollView;
        [SerializeField]
        private UIGrid grid;

        [SerializeField]
        private GameObject vipInfo;
        [SerializeField]
        private UITexture currentVIPIcon;
        [SerializeField]
        private UITexture nextVIPIcon;
        [SerializeField]
        private UILabel currentVIPPoints;
        [SerializeField]
        private UILabel remainVIPPointsToUp;
        [SerializeField]
        private GameObject nextVipTier;
        [SerializeField]
        private UILabel vipExpLabel;
        [SerializeField]
        private UILabel currentVIPLabel;


        private const string prefixVIPEmblem = "common_emblem_vip";
        /// <summary>
        /// In this class it is read only by SetVipInfo, as the VIP tier threshold 10: below it the
        /// points to the next tier are shown, at it the max-tier text is shown, and above it the
        /// current emblem switches to a fixed experience texture.
        /// </summary>
        private const int achievementPeriodCount = 10;

        /// <summary>
        /// Stays false until OnFinishTweenScale runs; ChangeType returns at once before then, so
        /// tab requests made while the popup is still scaling in are dropped, not queued.
        /// </summary>
        private bool isReady = false;
        /// <summary>
        /// None means no tab has been shown yet, so ChangeType has no old items to hide; every
        /// other value is used directly as an index into itemList.
        /// </summary>
        private CategoryType currentCategory = CategoryType.None;
        private GameObject missionItemPrefab;
        /// <summary>
        /// Holds one list per category, at General 0, VIP 1 and Achievement 2, created on the first
        /// ready ChangeType. Items are created once per category, then only hidden, detached or
        /// reparented, and finally destroyed in OnDestroy.
        /// </summary>
        private List<List<MissionItem>> itemList = new List<List<MissionItem>>();

        /// <summary>
        /// The VIP layout makes the background 144 units shorter (1280 against 1424) to leave room
        /// for vipInfo, and moves the scroll view and grid down to match; withoutVipInfo is used
        /// for every other category.
        /// </summary>
        private readonly TransformInfo withVipInfo = new TransformInfo(new Vector2(1080, 1280), -80, -70, 508);
        private readonly TransformInfo withoutVipInfo = new TransformInfo(new Vector2(1080, 1424), 0, 10, 578);

        void OnEnable() {
            // The loading indicator attached here is removed in this class only near the end of
            // the ChangeType asset callback.
            Helper.LoadingAttacher.ATTACH(gameObject);
        }

        /// <summary>
        /// Hooked to the popup tween's finish event: it marks the panel ready and opens the General
        /// tab, then removes itself so a later finish of the same tween does not run the setup
        /// again.
        /// </summary>
        public void OnFinishTweenScale()
        {
            isReady = true;
            ChangeType(CategoryType.General);

            tween.RemoveOnFinished(new EventDelegate(OnFinishTweenScale));
        }

        /// <summary>
        /// Destroys the cached items of all three categories, including those detached to the scene
        /// root by tab switches, which would not go away with the panel's own hierarchy.
        /// </summary>
        void OnDestroy() {
            try {
                for(int i = 0; i < itemList.Count; i++) {
                    for(int j = 0; j < itemList[i].Count; j++) {
                        GameObject.Destroy(itemList[i][j].gameObject);
                    }
                }
            }
            catch(Exception e) {
                Debug.LogWarning(e.ToString());
            }
        }


        /// <summary>
        /// The non-None values double as itemList indices, so General, VIP and Achievement must
        /// stay 0, 1 and 2 in that order; None (-1) is only the "nothing shown" marker.
        /// </summary>
        public enum CategoryType {
            None = -1,
            General,
            VIP,
            Achievement
        }

        public void ChangeType(CategoryType type) {
            // 진입 타이밍
            // 1. Mission 최초 팝업 - 자신이 열리는 팝업 내 탭 중 하나로 진입 예상
            // 2. Mission 추가 진입 - 팝업이 열린 상태에서 다른 탭으로 이동
            // 3. 2의 역순

            // 1번의 경우 팝업의 Scale Tween Finished 이벤트 전까지는 Reposition 등의 함수를 실행하면 안된다.
            // OnFinishTweenScale 참고
            if(!isReady) {
                return;
            }

            // The count 3 must match the number of non-None CategoryType values, or indexing by
            // category goes out of range.
            if(itemList.Count == 0) {
                for(int i = 0; i < 3; i++) {
                    itemList.Add(new List<MissionItem>());
                }
            }

            // The prefab is requested on every call; the lambda captures the requested type, and
            // missionItemPrefab must be stored before AddItems instantiates anything.
            AssetBundleManager.getAssetAsync<GameObject>(this, "AssetBundles/Lobby_Common/UI/Popup/MissionItem", "MissionItem", "Lobby_Common", (obj) => {
                try {
                    missionItemPrefab = obj;

                    // This runs inside the callback, so it compares against the category current
                    // when the load completes, not when ChangeType was called.
                    if(currentCategory == type) {
                        return;
                    }
                    scrollView.ResetPosition();

                    List<MissionItem> missionItems;
                    // Old items are deactivated and unparented instead of destroyed, so
                    // grid.Reposition later lays out only the new category's children and a return
                    // to the tab reuses them.
                    if(currentCategory != CategoryType.None) {
                        missionItems = itemList[(int)currentCategory];
                        for(int i = 0; i < missionItems.Count; i++) {
                            missionItems[i].gameObject.SetActive(false);
                            missionItems[i].transform.parent = null;
                        }
                    }
                    

                    currentCategory = type;
                    // Layout is applied before items are added and repositioned, because
                    // ChangeTransformInfo moves the grid and resizes the clip region that the
                    // layout depends on.
                    ChangeTransformInfo(currentCategory);
                    vipInfo.SetActive(currentCategory == CategoryType.VIP);

                    // Only the first visit builds items, so the progress values and event-date
                    // filtering shown on a tab reflect the moment it was first opened.
                    if(itemList[(int)currentCategory].Count == 0) {
                        AddItems(currentCategory);
                    }

                    missionItems = itemList[(int)currentCategory];
                    for(int i = 0; i < missionItems.Count; i++) {
                        // AddChild reparents the cached item under the grid; it is activated
                        // afterwards so it appears already in place.
                        grid.AddChild(missionItems[i].transform);
                        missionItems[i].gameObject.SetActive(true);
                    }

                    Helper.LoadingAttacher.DEATTACH(gameObject);
                    grid.Reposition();

                } catch (Exception e) {
                    Debug.LogWarning(e.ToString());
                }


            }, true);
        }

        /// <summary>
        /// Immutable layout preset: the background size and the local Y positions of the
        /// background, the scroll view and the grid for one tab layout.
        /// </summary>
        class TransformInfo {
            public readonly Vector2 backgroundSize;
            public readonly float backgroundYPos;

            public readonly float scrollViewYPos;

            public readonly float gridYPos;

            public TransformInfo(Vector2 bgSize, float bgYPos, float scrollViewYPos, float gridYPos) {
                this.backgroundSize = bgSize;
                this.backgroundYPos = bgYPos;
                this.scrollViewYPos = scrollViewYPos;
                this.gridYPos = gridYPos;
            }
        }

        /// <summary>
        /// Only the Y of each local position changes, and X and Z are kept. The clip region follows
        /// the background size minus 20 in height, for example 1080 x 1260 with VIP info and 1080 x
        /// 1404 without.
        /// </summary>
        private void ChangeTransformInfo(CategoryType type) {
            var info = type == CategoryType.VIP ? withVipInfo : withoutVipInfo;

            // 1. Background
            Vector3 localPos = background.transform.localPosition;
            localPos.y = info.backgroundYPos;
            background.SetDimensions((int)info.backgroundSize.x, (int)info.backgroundSize.y);
            background.transform.localPosition = localPos;

            // 2. ScrollView
            localPos = scrollView.transform.localPosition;
            localPos.y = info.scrollViewYPos;
            scrollView.transform.localPosition = localPos;

            scrollView.panel.baseClipRegion = new Vector4(0, 0, info.backgroundSize.x, info.backgroundSize.y - 20);



            // 3. Grid
            localPos = grid.transform.localPosition;
            localPos.y = info.gridYPos;
            grid.transform.localPosition = localPos;
        }

        /// <summary>
        /// Relies on currentCategory already equalling type, because both item builders append to
        /// itemList[(int)currentCategory], not to the list for the argument.
        /// </summary>
        private void AddItems(CategoryType type) {
            switch(type) {
                case CategoryType.General:
                    List<MissionAchievementManager.ProgressInfo> arr = Main.Inst.gameManager.missionAchieveMgr.GetMissionList(true);
                    // Sorts general missions by the mission table's event_type, then user_level,
                    // then id, all ascending. For example, two rows with event_type 1 and user
                    // levels 5 and 3 put the level-3 row first. Both rows are looked up in the
                    // table on every comparison.
                    arr.Sort((MissionAchievementManager.ProgressInfo a, MissionAchievementManager.ProgressInfo b) => {
                        DB_Mission am = ISingleton<DBManager>.Inst.GetTable("mission").Mapping<DB_Mission>(a.id);
                        DB_Mission bm = ISingleton<DBManager>.Inst.GetTable("mission").Mapping<DB_Mission>(b.id);

                        if(am.event_type < bm.event_type) {
                            return -1;
                        }
                        if(am.event_type > bm.event_type) {
                            return 1;
                        }

                        if(am.user_level < bm.user_level) {
                            return -1;
                        }
                        if(am.user_level > bm.user_level) {
                            return 1;
                        }

                        if(a.id < b.id) {
                            return -1;
                        }
                        if(a.id > b.id) {
                            return 1;
                        }
                        return 0;
                    });

                    CreateMissionItems(arr);
                    break;
                case CategoryType.VIP:
                    SetVipInfo();

                    // VIP missions come from GetMissionList(false) and keep the order that call
                    // returns; unlike the General tab, they are not sorted here.
                    List<MissionAchievementManager.ProgressInfo> vglist = Main.Inst.gameManager.missionAchieveMgr.GetMissionList(false);
                    CreateMissionItems(vglist);
                    break;
                case CategoryType.Achievement:
                    // Achievements arrive grouped by an int key, each group being a SortedList of
                    // steps; one item is made per group.
                    Dictionary<int, SortedList<int, MissionAchievementManager.ProgressInfo>> dic = Main.Inst.gameManager.missionAchieveMgr.GetAchievementList();
                    CreateAchievementItems(dic);
                    break;
            }
        }

        /// <summary>
        /// Creates one MissionItem per row, except that an event_type 3 mission is skipped unless
        /// its start date &lt;= server time &lt;= end date, both bounds inclusive.
        /// </summary>
        private void CreateMissionItems(List<MissionAchievementManager.ProgressInfo> arr) {
            int userLevel = Main.Inst.gameManager.UserMgr.Get().level;
            DateTime serverTime = Main.Inst.serverTime.GetCurrentServerDateTime();

            for(int i = 0; i < arr.Count; i++) {
                DB_Mission mission = ISingleton<DBManager>.Inst.GetTable("mission").Mapping<DB_Mission>(arr[i].id);
                if(mission.event_type == 3) {
                    DateTime startTime = Util.YMDFormatStringToDateTime(mission.event_start_date);
                    DateTime endTime = Util.YMDFormatStringToDateTime(mission.event_end_date);

                    if(serverTime < startTime || endTime < serverTime) {
                        continue;
                    }
                }

                GameObject obj = Util.Instantiate(missionItemPrefab, grid.gameObject);

                MissionItem item = obj.GetComponent<MissionItem>();
                // The display type given to Init is the mission's own event_type on the General
                // tab (index 0) and the constant 4 on any other tab, which in AddItems means VIP.
                item.Init(gameObject, mission, ((int)currentCategory == 0 ? mission.event_type : 4), arr[i].progressNum, arr[i].requireNum);
                this.itemList[(int)currentCategory].Add(item);
            }
        }

        /// <summary>
        /// Walks the dictionary in its enumeration order, passing each item the group key and its
        /// whole step list.
        /// </summary>
        private void CreateAchievementItems(Dictionary<int, SortedList<int, MissionAchievementManager.ProgressInfo>> dic) {
            var iter = dic.GetEnumerator();
            while(iter.MoveNext()) {
                GameObject obj = Util.Instantiate(missionItemPrefab, grid.gameObject);

                MissionItem item = obj.GetComponent<MissionItem>();
                item.Init(gameObject, iter.Current.Key, iter.Current.Value);
                this.itemList[(int)currentCategory].Add(item);
            }
        }

        /// <summary>
        /// Fills the VIP header from the user's vip level and points. Emblem names are the prefix
        /// plus the level, so level 3 loads common_emblem_vip3 as the current icon and
        /// common_emblem_vip4 as the next one.
        /// </summary>
        private void SetVipInfo() {
            int vipLv = Main.Inst.gameManager.UserMgr.Get().vip;
            int currentPoint = Main.Inst.gameManager.UserMgr.Get().point;

            string emblemName = string.Empty;
            if(vipLv > achievementPeriodCount) {
                emblemName = "common_emblem_vip_experience";
            }
            else {
                emblemName = prefixVIPEmblem + vipLv;
            }

            currentVIPIcon.mainTexture = AssetBundleManager.getAsset<Texture2D>("AssetBundles/Game_Common/Texture/Vip/" + emblemName, emblemName, "Game_Common");

            // The next-tier icon is loaded for vipLv + 1 whatever the level.
            emblemName = prefixVIPEmblem + (vipLv + 1);

            nextVIPIcon.mainTexture = AssetBundleManager.getAsset<Texture2D>("AssetBundles/Game_Common/Texture/Vip/" + emblemName, emblemName, "Game_Common");

            if(vipLv < achievementPeriodCount) {
                // 10보다 크거나 같으면 다음 포인트가(11) 없으니 조건 처리
                DB_VipTier table = ISingleton<DBManager>.Inst.GetTable("vip_tier").Mapping<DB_VipTier>(DBTools.VipTier2ID(vipLv+1));
                currentVIPPoints.text = string.Format(ISingleton<LanguageTable>.Inst.Get("common:pts"), currentPoint);
                // Each branch sets the font size, because the max-tier branch shrinks it to 30 and
                // this branch must bring it back to 40.
                currentVIPPoints.fontSize = 40;
                remainVIPPointsToUp.text = string.Format(ISingleton<LanguageTable>.Inst.Get("store:ptstogo"), Main.Inst.gameManager.GetRequireNextPoint());
                vipExpLabel.gameObject.SetActive(false);
            }
            else if(vipLv == achievementPeriodCount) {
                currentVIPPoints.text = ISingleton<LanguageTable>.Inst.Get("store:youmaxtier");
                currentVIPPoints.fontSize = 30;

                remainVIPPointsToUp.gameObject.SetActive(false);
                vipExpLabel.gameObject.SetActive(false);

                // nextVipTier may be left unassigned in the inspector, hence the null check.
                if(nextVipTier != null) {
                    nextVipTier.gameObject.SetActive(false);
                }
            }
            else if(vipLv == 99) {
                // At level 99 the points labels give way to the experience label, which the other
                // two branches hide.
                currentVIPPoints.gameObject.SetActive(false);
                currentVIPLabel.gameObject.SetActive(false);
                vipExpLabel.gameObject.SetActive(true);
                vipExpLabel.text = ISingleton<LanguageTable>.Inst.Get("store:vipexperience");

                remainVIPPointsToUp.gameObject.SetActive(false);

                if(nextVipTier != null) {
                    nextVipTier.gameObject.SetActive(false);
                }
            }
        }

        // 스텝 리워드뷰 최대 하나만 열리게 하는 처리
        private void OpenStepReward(int instanceId) {
            // Broadcasts the opener's id only to the items of the category currently shown; items
            // cached for other tabs are not told.
            List<MissionItem> list = this.itemList[(int)currentCategory];
            for(int i = 0; i < list.Count; i++) {
                list[i].HideStepReward(instanceId);
            }
        }
    }

    /// <summary>
    /// Single-category version of MissionPanel: the category comes from the inspector and the list
    /// is built once when the component starts, with no layout changes, readiness gate or loading
    /// indicator.
    /// </summary>
    public class MissionTabPanel : GameBehaviour {
        private const string prefixVIPEmblem = "common_emblem_vip";
        private const int achievementPeriodCount = 10;


        public enum CategoryType {
            General = 0,
            VIP,
            Achievement
        }

        private GameObject missionItemPrefab;
        private List<MissionItem> items;

        [SerializeField]
        private CategoryType type;
        [SerializeField]
        private UIGrid grid;
        [SerializeField]
        private UIScrollView scrollView;

        // VIP 카테고리의 상단부
        #region VIP
        [SerializeField]
        private UITexture currentVIPIcon;
        [SerializeField]
        private UITexture nextVIPIcon;
        [SerializeField]
        private UILabel currentVIPPoints;
        [SerializeField]
        private UILabel remainVIPPointsToUp;
        [SerializeField]
        private GameObject nextVip;
        #endregion


        void Start() {
            // items is created before the async load, so the coroutines started from the callback
            // always have a list to add to.
            items = new List<MissionItem>();
            AssetBundleManager.getAssetAsync<GameObject>(this, "AssetBundles/Lobby_Common/UI/Popup/MissionItem", "MissionItem", "Lobby_Common", (obj) => {
                try {
                    missionItemPrefab = obj;
                    InitList();
                } catch (Exception e) {
                    Debug.LogWarning(e.ToString());
                }
            }, true);
        }

        void InitList() {
            switch(type) {
                case CategoryType.General:
                    List<MissionAchievementManager.ProgressInfo> arr = Main.Inst.gameManager.missionAchieveMgr.GetMissionList(true);
                    arr.Sort((MissionAchievementManager.ProgressInfo a, MissionAchievementManager.ProgressInfo b) => {
                        DB_Mission am = ISingleton<DBManager>.Inst.GetTable("mission").Mapping<DB_Mission>(a.id);
                        DB_Mission bm = ISingleton<DBManager>.Inst.GetTable("mission").Mapping<DB_Mission>(b.id);

                        if(am.event_type < bm.event_type) {
                            return -1;
                        }
                        if(am.event_type > bm.event_type) {
                            return 1;
                        }

                        if(am.user_level < bm.user_level) {
                            return -1;
                        }
                        if(am.user_level > bm.user_level) {
                            return 1;
                        }

                        if(a.id < b.id) {
                            return -1;
                        }
                        if(a.id > b.id) {
                            return 1;
                        }
                        return 0;
                    });

                    // The General list uses the same event_type, user_level, id ordering as
                    // MissionPanel.AddItems.
                    StartCoroutine(SetMissions(arr));
                    break;
                case CategoryType.VIP:
                    SetVipInfo(Main.Inst.gameManager.UserMgr.Get().vip, Main.Inst.gameManager.UserMgr.Get().point);
                    List<MissionAchievementManager.ProgressInfo> vglist = Main.Inst.gameManager.missionAchieveMgr.GetMissionList(false);
                    StartCoroutine(SetMissions(vglist));
                    break;
                case CategoryType.Achievement:
                    Dictionary<int, SortedList<int, MissionAchievementManager.ProgressInfo>> dic = Main.Inst.gameManager.missionAchieveMgr.GetAchievementList();
                    StartCoroutine(SetAchievements(dic));
                    break;
            }
        }

        /// <summary>
        /// All items are created within the first step of this coroutine, and the only yield comes
        /// after layout. Event missions are filtered by date as in MissionPanel.CreateMissionItems.
        /// </summary>
        private IEnumerator SetMissions(List<MissionAchievementManager.ProgressInfo> arr) {

            int userLevel = Main.Inst.gameManager.UserMgr.Get().level;

            DateTime serverTime = Main.Inst.serverTime.GetCurrentServerDateTime();

            for(int i = 0; i < arr.Count; i++) {
                DB_Mission mission = ISingleton<DBManager>.Inst.GetTable("mission").Mapping<DB_Mission>(arr[i].id);
                if(mission.event_type == 3) {
                    DateTime startTime = Util.YMDFormatStringToDateTime(mission.event_start_date);
                    DateTime endTime = Util.YMDFormatStringToDateTime(mission.event_end_date);

                    if(serverTime < startTime || endTime < serverTime) {
                        continue;
                    }
                }

                GameObject obj = Util.Instantiate(missionItemPrefab, grid.gameObject);

                MissionItem item = obj.GetComponent<MissionItem>();
                // Passes the event_type on the General category and the constant 4 otherwise, the
                // same rule as in MissionPanel.
                item.Init(gameObject, mission, (int)type == 0 ? mission.event_type : 4, arr[i].progressNum, arr[i].requireNum);
                items.Add(item);
            }

            // Items are added first, then the grid is laid out, then the scroll view is reset, so
            // the reset sees the final content.
            grid.Reposition();
            scrollView.ResetPosition();

            yield return null;
        }

        // 업적 업적 업적 갱신
        private IEnumerator SetAchievements(Dictionary<int, SortedList<int, MissionAchievementManager.ProgressInfo>> dic) {

            // An exception while building achievements is logged, and any items created before it
            // stay in the list.
            try {

            var iter = dic.GetEnumerator();
            while(iter.MoveNext()) {
                GameObject obj = Util.Instantiate(missionItemPrefab, grid.gameObject);

                MissionItem item = obj.GetComponent<MissionItem>();
                item.Init(gameObject, iter.Current.Key, iter.Current.Value);
                items.Add(item);
            }

            grid.Reposition();
            scrollView.ResetPosition();

            } catch(Exception e) {
                Debug.LogWarning(e.ToString());
            }

            yield return null;
        }

        /// <summary>
        /// A two-way split: below 10 the points and points-to-go are shown, and at 10 or above
        /// those labels and the next-tier object are hidden. The current emblem is always the
        /// prefix plus the level, with no experience texture.
        /// </summary>
        private void SetVipInfo(int vipLv, int currentPoint) {
            string emblemName = prefixVIPEmblem + vipLv;

            currentVIPIcon.mainTexture = AssetBundleManager.getAsset<Texture2D>("AssetBundles/Game_Common/Texture/Vip/" + emblemName, emblemName, "Game_Common");

            emblemName = prefixVIPEmblem + (vipLv + 1);

            nextVIPIcon.mainTexture = AssetBundleManager.getAsset<Texture2D>("AssetBundles/Game_Common/Texture/Vip/" + emblemName, emblemName, "Game_Common");

            if(vipLv < achievementPeriodCount) {
                // 10보다 크거나 같으면 다음 포인트가(11) 없으니 조건 처리
                DB_VipTier table = ISingleton<DBManager>.Inst.GetTable("vip_tier").Mapping<DB_VipTier>(DBTools.VipTier2ID(vipLv+1));

                currentVIPPoints.text = string.Format(ISingleton<LanguageTable>.Inst.Get("common:pts"), currentPoint);
                remainVIPPointsToUp.text = string.Format(ISingleton<LanguageTable>.Inst.Get("store:ptstogo"), Main.Inst.gameManager.GetRequireNextPoint());
            } else {
                currentVIPPoints.gameObject.SetActive(false);
                remainVIPPointsToUp.gameObject.SetActive(false);

                if(nextVip != null) {
                    nextVip.gameObject.SetActive(false);
                }
            }
        }

        // 스텝 리워드뷰 최대 하나만 열리게 하는 처리
        private void OpenStepReward(int instanceId) {
            for(int i = 0; i < items.Count; i++) {
                items[i].HideStepReward(instanceId);
            }
        }
    }

    public class ProgressBar : MonoBehaviour {
        [SerializeField]
        private UILabel statusLabel;
        [SerializeField]
        private UIProgressBar progressBar;
        [SerializeField]
        private UISprite foregroundSprite;


        private int max;
        private int current;


        public string ForegroundSpriteName {
            get {
                return foregroundSprite.spriteName;
            }
            set {
                foregroundSprite.spriteName = value;
            }
        }

        /// <summary>
        /// Each setter refreshes and clamps current to the max at that moment, so set Max before
        /// Current: with Max still 0, setting Current to 5 stores 0.
        /// </summary>
        public int Max {
            get {
                return max;
            }
            set {
                this.max = value;
                UpdateData();
            }
        }

        public int Current {
            get {
                return current;
            }
            set {
                this.current = value;
                UpdateData();
            }
        }

        void Start() {
            UpdateData();
        }

        private void UpdateData() {
            // A max of 0 gives an empty bar instead of a division by zero.
            progressBar.value = (Max != 0) ? (float)current / (float)max : 0;
            // current is stored clamped to 0..max, so Current reads back the clamped value and the
            // label never shows more than max.
            current = Mathf.Clamp(current, 0, max);

            statusLabel.text = string.Format("{0} / {1}", current, max);
        }
    }

    public class StarController : MonoBehaviour {
        private const string emptyStarSpriteName = "popup_mission_achievement_star_icon_off";
        private const string starSpriteName = "popup_mission_achievement_star_icon_on";

        private UISprite[] stars;

        private int grade = 0;

        public int Grade {
            get {
                return grade;
            }
            set {
                this.grade = value;
                SetGradeMarker();
            }
        }

        void Start() {
            // Collects every UISprite under this object, in hierarchy order, as the star row.
            stars = this.GetComponentsInChildren<UISprite>();
            SetGradeMarker();
        }

        private void SetGradeMarker() {
            // Index 0 is never changed; indices 1 to grade are lit and the rest are unlit, for
            // example grade 2 lights indices 1 and 2.
            for(int i = 1; i < stars.Length; i++) {
                if(i < (grade + 1)) {
                    stars[i].spriteName = StarController.starSpriteName;
                }
                else {
                    stars[i].spriteName = StarController.emptyStarSpriteName;
                }
            }
        }

        /// <summary>
        /// Stores the grade without redrawing; Start or a later Grade assignment applies it.
        /// </summary>
        public void Init(int _grade) {
            grade = _grade;
        }
    }

    public class StepReward : MonoBehaviour {
        [SerializeField]
        private Reward[] rewards;

        /// <summary>
        /// Requires rewards to be at least as long as achievements. Rewards before index are marked
        /// complete, so index 2 completes rewards 0 and 1.
        /// </summary>
        public void Init(SortedList<int, MissionAchievementManager.ProgressInfo> achievements, int index) {
            for(int i = 0; i < achievements.Count; i++) {
                DB_Achievement db = ISingleton<DBManager>.Inst.GetTable("achivement").Mapping<DB_Achievement>(achievements.Values[i].id);
                rewards[i].Init(db, (i < index));
            }
        }

        /// <summary>
        /// Covers the whole rewards array and includes index itself, so index 2 completes rewards
        /// 0, 1 and 2.
        /// </summary>
        public void UpdateRewardState(int index) {
            for(int i = 0; i < rewards.Length; i++) {
                rewards[i].IsCompleted = (i <= index);
            }
        }
    }

    public class ToggleButton : UIButton {
        [SerializeField]
        private GameObject[] pressedObjects;
        [SerializeField]
        private GameObject[] nonPressedObjects;

        private TabController controller;

        private bool _pressed = false;

        public bool Pressed {
            get {
                return _pressed;
            }
            set {

                // The two object sets are toggled only when the value changes.
                if(_pressed != value) {
                    for(int i = 0; i < pressedObjects.Length; i++) {
                        pressedObjects[i].SetActive(value == true);
                    }

                    for(int i = 0; i < nonPressedObjects.Length; i++) {
                        nonPressedObjects[i].SetActive(value != true);
                    }
                }

                // The button state is applied even when the value is unchanged, so assigning the
                // same value again restores the pressed or normal look.
                SetState((value ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal), true);

                _pressed = value;
            }
        }

        void Start() {
            controller = GetComponentInParent<TabController>();
        }

        void OnClickHandler() {
        }

        /// <summary>
        /// Left empty so that hovering cannot replace the Pressed or Normal state set by Pressed.
        /// </summary>
        override protected void OnHover(bool isOver) {
            // ignore
        }
    }
}
