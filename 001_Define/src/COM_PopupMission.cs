/*
 * Mission popup with three tabs (general, VIP and achievement) over one shared MissionPanel.
 * OnEnable wires each tab's touch handler and opens the general tab. Each handler deselects the
 * other two tabs, selects its own and switches the panel's category. Show loads the prefab
 * asynchronously, places it under the lobby main object and activates it, which runs OnEnable.
 */
using UnityEngine;
using System;
using Lobby.UpperMenuBar.Mission;

public class COM_PopupMission : CommonPopup
{
    /// <summary>
    /// Pairs a tab button with its panel. It is serializable so the three tabs can be set in the
    /// inspector.
    /// </summary>
    [Serializable]
    struct TabInfo
    {
        public TabController button;
        public GameObject tabPanel;

        public DG_ON_TOUCH OnClick
        {
            get { return button.funcTouch; }
            set { button.funcTouch = value; }
        }
        public bool Enabled
        {
            get { return button.selected; }
            set
            {
                // Only this setter checks for a missing button. Reading Enabled or using OnClick
                // needs the button assigned.
                if (button != null)
                {
                    button.SetSelect(value);
                }
            }
        }
    }

    [SerializeField]
    private TabInfo generalTab;
    [SerializeField]
    private TabInfo vipTab;
    [SerializeField]
    private TabInfo achievementTab;
    [SerializeField]
    private MissionPanel panel;

    protected override void OnEnable()
    {
        base.OnEnable();

        generalTab.OnClick = OnClickGeneral;
        vipTab.OnClick = OnClickVip;
        achievementTab.OnClick = OnClickAchievement;

        // Every enable resets the popup to the general tab.
        OnClickGeneral();
    }

    void OnClickGeneral()
    {
        vipTab.Enabled = false;
        achievementTab.Enabled = false;

        generalTab.Enabled = true;
        panel.ChangeType(MissionPanel.CategoryType.General);
    }

    void OnClickVip()
    {
        generalTab.Enabled = false;
        achievementTab.Enabled = false;

        vipTab.Enabled = true;
        panel.ChangeType(MissionPanel.CategoryType.VIP);
    }

    void OnClickAchievement()
    {
        generalTab.Enabled = false;
        vipTab.Enabled = false;

        achievementTab.Enabled = true;
        panel.ChangeType(MissionPanel.CategoryType.Achievement);
    }

    public static void Show()
    {
        AssetBundleManager.getAssetAsync<GameObject>(Main.Inst, "AssetBundles/Lobby_Common/UI/Popup/nPopup_Mission", "nPopup_Mission", "Lobby_Common", (prefab) =>
        {
            COM_PopupMission popup = Util.Instantiate(prefab, SceneLobbyV2.Inst.LobbyMain.gameObject).GetComponent<COM_PopupMission>();
            popup.gameObject.SetActive(true);

            ValrinorPlatformController.Inst.SendLogBucket(Define.InfoRule.ZINNYLOG_MODECODE.mission_mode);
        }, true);
    }
}
