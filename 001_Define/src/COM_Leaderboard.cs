/*
 * Hosts the leaderboard popup, which switches between a main page and two rank charts, one with
 * tabs and one without. Show loads the prefab asynchronously and keeps the spawned component in
 * the static Instance. On first enable it requests leaderboard data, and the leaderboards reply
 * stores rankInfo as originalData, shows the main page and marks the popup initialised, so later
 * enables go straight to the main page. Each detail button registers OnClose with the back button
 * controller and opens one chart fed with originalData, and OnClose steps back from a chart to the
 * main page.
 */
using System;
using UnityEngine;
using Lobby.UpperMenuBar.LeaderBoard;

public class COM_Leaderboard : CommonPopup
{
    private const string langTitleLeaderBoard = "leaderboard:title";
    private const string langTitleChipFriendsRank = "leaderboard:title_friends";
    private const string langTitleChipCasinoRank = "leaderboard:title_casino";
    private const string langTitlePopularity = "leaderboard:title_popularity";
    private const string langTitleJackpot = "leaderboard:title_jackpot";
    private const string langTitleWinning = "leaderboard:title_winning";
    private const string langUpdateExplain = "leaderboard:update_explain";

    private readonly Vector3 posWithBackBtn = new Vector3(-430f, -9f, 0f);
    private readonly Vector3 posWithoutBackBtn = new Vector3(-517f, -9f, 0f);

    [SerializeField]
    private MainPage mainPage;
    [SerializeField]
    private RankChart listWithoutTabPage;
    [SerializeField]
    private RankChart listWithTabPage;

    /// <summary>
    /// The rankInfo node from the last leaderboards reply, handed to whichever page is shown; it is
    /// null until that reply arrives.
    /// </summary>
    private SimpleJSON.JSONNode originalData;

    /// <summary>
    /// isInit decides whether OnEnable requests data or reuses originalData; isMainPage decides
    /// whether OnClose closes the popup or returns to the main page.
    /// </summary>
    private bool isInit = false;
    private bool isMainPage = false;

    public static COM_Leaderboard Instance;


    /// <summary>
    /// True while a popup spawned by Show is alive; OnClose clears Instance only when it really
    /// closes from the main page.
    /// </summary>
    public static bool IsOpened()
    {
        return Instance != null;
    }

	public static void Show()
	{
        // Instance is set only inside the load callback, so IsOpened stays false until the asset
        // arrives and the prefab is spawned under the lobby main object.
        AssetBundleManager.getAssetAsync<GameObject>(Main.Inst, Define.AssetBundle.Leaderboard, prefab =>
        {
            Instance = Util.Instantiate(prefab, SceneLobbyV2.Inst.LobbyMain.gameObject).GetComponent<COM_Leaderboard>();
        });
	}

    #region Unity Event Function
    protected override void Start()
    {
        base.Start();
        // The loading overlay attached here is removed by ShowMainPage, which runs once the
        // leaderboard data has been received.
        Helper.LoadingAttacher.ATTACH(gameObject);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (isInit == false)
        {
            NetSender.Inst.Request_Leaderboard();
        }
        else
        {
            ShowMainPage();
        }
    }
    #endregion

    #region Initialize
    /// <summary>
    /// Hides whichever chart is open and calls Show on the main page only if it is closed, so
    /// repeated calls do not rebuild it.
    /// </summary>
    public void ShowMainPage()
    {
        SetTitle(false);
        lblTitle.text = ISingleton<LanguageTable>.Inst.Get(langTitleLeaderBoard);

        if (listWithoutTabPage.IsOpened)
        {
            listWithoutTabPage.Hide();
        }

        if (listWithTabPage.IsOpened)
        {
            listWithTabPage.Hide();
        }

        if (mainPage.IsOpened == false)
        {
            mainPage.Show(originalData);
        }

        Helper.LoadingAttacher.DEATTACH(gameObject);

        isMainPage = true;
    }
    #endregion

    #region Event
    public void OnClickFriendDetail() // Friends Chip
    {
        BackButtonController.Inst.Register(this, OnClose);
        lblTitle.text = ISingleton<LanguageTable>.Inst.Get(langTitleChipFriendsRank);
        OnShowPageWithoutTab(RankChart.Type.Friends);
    }

    public void OnClickCasinoDetail() // Casino Chip
    {
        BackButtonController.Inst.Register(this, OnClose);
        lblTitle.text = ISingleton<LanguageTable>.Inst.Get(langTitleChipCasinoRank);
        OnShowPageWithoutTab(RankChart.Type.ChipLeaders);
    }

    public void OnClickPopularity()
    {
        // Popularity
        BackButtonController.Inst.Register(this, OnClose);
        lblTitle.text = ISingleton<LanguageTable>.Inst.Get(langTitlePopularity);
        OnShowPageWithoutTab(RankChart.Type.Popularity);
    }

    public void OnClickJackpot() // Jackpot
    {
        BackButtonController.Inst.Register(this, OnClose);
        lblTitle.text = ISingleton<LanguageTable>.Inst.Get(langTitleJackpot);
        OnShowPageWithTab(RankChart.Type.Jackpot);
    }

    public void OnClickWinning() // Winning
    {
        BackButtonController.Inst.Register(this, OnClose);
        lblTitle.text = ISingleton<LanguageTable>.Inst.Get(langTitleWinning);
        OnShowPageWithTab(RankChart.Type.Win);
    }

    /// <summary>
    /// Same switch as OnShowPageWithoutTab with the roles of the two charts swapped; the main page
    /// and the other chart are hidden first.
    /// </summary>
    private void OnShowPageWithTab(RankChart.Type type)
    {
        SetTitle(true);

        if (mainPage.IsOpened)
        {
            mainPage.Hide();
        }

        if (listWithoutTabPage.IsOpened)
        {
            listWithoutTabPage.Hide();
        }

        if (listWithTabPage.IsOpened == false)
        {
            listWithTabPage.Show(type, originalData);
        }

        isMainPage = false;
    }

    private void OnShowPageWithoutTab(RankChart.Type type)
    {
        SetTitle(true);

        if (mainPage.IsOpened)
        {
            mainPage.Hide();
        }

        if (listWithTabPage.IsOpened)
        {
            listWithTabPage.Hide();
        }

        if (listWithoutTabPage.IsOpened == false)
        {
            listWithoutTabPage.Show(type, originalData);
        }

        isMainPage = false;
    }

    private void SetTitle(bool useBackButton)
    {
        lblTitle.transform.localPosition = posWithoutBackBtn;
    }
    #endregion

    #region Network
    /// <summary>
    /// Only the leaderboards key is handled; isInit is set after ShowMainPage, so later enables
    /// skip the request.
    /// </summary>
    public override void OnReceiveNetwork(Param param)
    {
        switch(param.netData.key)
        {
            case "leaderboards":
                originalData = param.netData.N["rankInfo"];
                ShowMainPage();
                isInit = true;
                break;
        }
    }

    /// <summary>
    /// Hides all three pages when the popup finishes, whichever of them was open.
    /// </summary>
    protected override void OnFinished()
    {
        base.OnFinished();
        mainPage.Hide();
        listWithTabPage.Hide();
        listWithoutTabPage.Hide();
    }
    #endregion

    /// <summary>
    /// From a chart, back re-registers this handler with the back button controller so the next
    /// back press reaches this popup again, then returns to the main page instead of closing.
    /// </summary>
    public override void OnClose()
    {
        if (isMainPage)
        {
            base.OnClose();

            if (Instance != null)
            {
                Instance = null;
            }
        }
        else
        {
            BackButtonController.Inst.Register(this, OnClose);
            ShowMainPage();
        }
    }

    /// <summary>
    /// Forwards a refreshed profile picture only to the pages that are currently open.
    /// </summary>
    public void UpdateProfilePicture(string charId)
    {
        if (mainPage.IsOpened)
            mainPage.UpdateProfilePicture(charId);
        if (listWithTabPage.IsOpened)
            listWithTabPage.UpdateProfilePicture(charId);
        if (listWithoutTabPage.IsOpened)
            listWithoutTabPage.UpdateProfilePicture(charId);
    }
}
