/*
 * Drives the win celebration overlay through a small state machine: Play picks a presentation by
 * win grade, either a plain one-second counter for ordinary wins or a title sprite, counter
 * animation, chip effect and optional share buttons for bigger grades. Taps on the background, OK
 * button or counter, plus the price animation's callback, all go through WinTitleStop, which needs
 * two calls: the first snaps the counter to its final value and enters stop, the second hides
 * everything. ClearWinTitle is the single teardown path; it stops the chip loop, lets the slot
 * manager check free spins, runs the caller's close callback and, after a mega jackpot, queues the
 * NPC popup.
 */
using System;
using System.Collections;
using UnityEngine;

public class WinTitleController : MonoBehaviour
{
    /// <summary>
    /// Single live instance, set in Awake and cleared in OnDestroy, so callers must null-check it
    /// once the object is destroyed.
    /// </summary>
    public static WinTitleController Inst = null;
    void Awake()
    {
        Inst = this;
    }

    void OnDestroy()
    {
        Inst = null;
    }

    GameObject uiWinTitle;
    public Animator anim;
    public Animator priceAnim;
    UISprite titleImg;
    UIButton btnShare;
    UIButton btnOk;
    Transform leftGolds;
    Transform rightGolds;
    GameObject Render2Tex;
    UITexture renderTexture;
    bool isShare = false;
    /// <summary>
    /// Position in the WINTITLE_STATE enum matters: WinTitleStop compares with "&lt;", so none and
    /// show both count as not yet stopped.
    /// </summary>
    WINTITLE_STATE state = WINTITLE_STATE.none;
    /// <summary>
    /// True only while the share and OK buttons are shown; after the first stop it removes the
    /// background touch handler, so only OK or a successful share can close the overlay.
    /// </summary>
    bool bShowShare = false;
    /// <summary>
    /// Set on every Play call (even ones that return early) and read in ClearWinTitle to decide
    /// whether to queue the jackpot NPC popup.
    /// </summary>
    bool isShowNpcCondition = false;

    ColliderCheckerForNGUI bgCollider;
    ColliderCheckerForNGUI priceCollider;
    Transform normalPrice;
    UILabel lbNormalWinMoney;
    /// <summary>
    /// Caller's close callback from the latest Play; ClearWinTitle invokes it.
    /// </summary>
    System.Action callbackFinish;

    private PriceAniController priceCont;

    /// <summary>
    /// Holds the same grade, share flag and amount that Play takes as its first three parameters.
    /// </summary>
    public class InitData
    {
        public Define.GameRule.NEW_WINGRADE grade;
        public bool isShare;
        public Int64 Won;

        public InitData(Define.GameRule.NEW_WINGRADE eGrade, bool bShare, Int64 lWon)
        {
            this.grade = eGrade;
            this.isShare = bShare;
            this.Won = lWon;
        }
    }

    /// <summary>
    /// Every Find path must exist under this object, or the chained GetComponent/gameObject access
    /// throws here and the overlay never initialises.
    /// </summary>
    void Start()
    {
        uiWinTitle = transform.Find("WinTitle").gameObject;
        titleImg = transform.Find("WinTitle/Title_Text/TitleImg").GetComponent<UISprite>() as UISprite;
        btnShare = uiWinTitle.transform.Find("BTN_SHARE").GetComponent<UIButton>() as UIButton;
        btnOk = uiWinTitle.transform.Find("BTN_OK").GetComponent<UIButton>() as UIButton;
        leftGolds = uiWinTitle.transform.Find("BG_GoldLeft");
        rightGolds = uiWinTitle.transform.Find("BG_GoldRight");

        btnOk.onClick.Add(new EventDelegate(this, "ClickOk"));
        btnShare.onClick.Add(new EventDelegate(this, "ClickShare"));

        bgCollider = uiWinTitle.transform.GetComponent<ColliderCheckerForNGUI>() as ColliderCheckerForNGUI;
        priceCollider = transform.Find("Price").GetComponent<ColliderCheckerForNGUI>() as ColliderCheckerForNGUI;

        state = WINTITLE_STATE.none;

        priceCont = uiWinTitle.transform.Find("Price_ani/Price").GetComponent<PriceAniController>() as PriceAniController;
        priceCont.Init();

        Render2Tex = transform.Find("Render").gameObject;

        normalPrice = this.transform.Find("Price");
        lbNormalWinMoney = normalPrice.Find("Label").GetComponent<UILabel>() as UILabel;

        callbackFinish = null;

        renderTexture = transform.Find("Render").GetComponent<UITexture>() as UITexture;

        // Runs the full teardown once so the overlay starts hidden in the finish state;
        // WinChipEffectController.Inst and Main.Inst must already exist when Start runs.
        ClearWinTitle();
    }

    /// <summary>
    /// Resets every grade-specific piece shown by Play, and re-enables the price collider that
    /// CompleteNormalValue or WinTitleStop may have turned off.
    /// </summary>
    private void SetDisableSides()
    {       
        bShowShare = false;

        btnShare.gameObject.SetActive(false);
        btnOk.gameObject.SetActive(false);

        leftGolds.gameObject.SetActive(false);
        rightGolds.gameObject.SetActive(false);

        normalPrice.gameObject.SetActive(false);

        bgCollider.FuncOnTouch = null;

        priceCollider.FuncOnTouch = null;
        priceCollider.GetCollider().enabled = true;
    }

    /// <summary>
    /// Order matters: visuals and state are reset first, so the close callback and NPC popup
    /// request see a finished overlay rather than a half-shown one.
    /// </summary>
    private void ClearWinTitle()
    {        
        SetDisableSides();
        Render2Tex.SetActive(false);
        uiWinTitle.SetActive(false);
        isShare = false;

        state = WINTITLE_STATE.finish;

        WinChipEffectController.Inst.Loop_Stop();

        if (Main.Inst.slotManager != null)
        {
            Main.Inst.slotManager.CheckFreeSpinForTitleAni();
        }      

        if (callbackFinish != null)
        {
            callbackFinish();
        }

        if (isShowNpcCondition)
        {
            Main.Inst.popupScheduler.Reserve(PopupScheduler.PopupType.Npc
                                           , new NpcManager.InitData(NpcManager.SituationType.JackPot, null)
                                           );

            Main.Inst.popupScheduler.RequestShow();
        }   
    }

    /// <summary>
    /// Returns false in the stop state even though the overlay is still visible waiting for a
    /// second tap.
    /// </summary>
    public bool IsPlaying()
    {
        return (state == WINTITLE_STATE.show) ? true : false;
    }

    /// <summary>
    /// Bypasses the two-step stop and tears down from any state, after halting both this object's
    /// tweens and the price animation.
    /// </summary>
    public void ForceStop()
    {
        iTween.Stop(gameObject);
        priceCont.TweenStop();

        ClearWinTitle();
    }

    /// <summary>
    /// First call while none or show: stops the counter tween, and for the plain counter writes the
    /// slot manager's Won directly so a skip shows the exact final amount. Second call while stop:
    /// clears the overlay. Calls in finish do nothing.
    /// </summary>
    private void WinTitleStop()
    {
        if (state < WINTITLE_STATE.stop)
        {
            Debug.Log("ClickBG");

            iTween.Stop(gameObject);

            if (lbNormalWinMoney.isActiveAndEnabled)
            {
                Debug.Log("$$$$ this $$$$");

                lbNormalWinMoney.text = Main.Inst.slotManager.Won.ToString("###,###,###,##0");

                // Outside free spins the counter stops taking touches here, so a further tap on it
                // does nothing; in free spins it stays active and a second tap clears.
                if (Main.Inst.slotManager.IsFreeSpin() == false)
                {
                    priceCollider.GetCollider().enabled = false;
                    priceCollider.FuncOnTouch = null;
                }
            }

            if (priceAnim != null)
            {
                // Jumps to the end animation only if the start animation is still running, so a
                // late tap does not replay the ending.
                if (priceAnim.GetCurrentAnimatorStateInfo(0).IsName("Price_Start") == true)
                {
                    priceAnim.Play("Price_End");
                }
            }

            state = WINTITLE_STATE.stop;

            if (bShowShare)
            {
                bgCollider.FuncOnTouch = null;
            }
        }
        else
            if (state == WINTITLE_STATE.stop)
            {
                ClearWinTitle();
            }
    }

    public void OnClickBg()
    {
        WinTitleStop();
    }

    void ClickOk()
    {
        WinTitleStop();
    }

    string shareGradeName;
    string shareTitle;
    string shareDesc;
    /// <summary>
    /// Sharing works only in the stop state, after the counter has finished or been skipped; a
    /// successful share calls WinTitleStop again, which in stop clears the overlay.
    /// </summary>
    void ClickShare()
    {
        Debug.Log("### ClickShare");
        if (state == WINTITLE_STATE.stop)
        {
            Debug.Log("### ClickShare : SocialFacebook.Inst.ShareLink");
            SocialFacebook.Inst.ShareLink("https://page.example/slots"   //_url,
                                        , shareGradeName        //_name,
                                        , shareTitle    //_caption,
                                        , shareDesc     //_msg,
                                        , (bool isSuccess) =>
                                        {
                                            if (isSuccess == true)
                                                WinTitleStop();
                                        }
                                        );
        }
    }

    /// <summary>
    /// Example: grade WIN with 500 shows only the plain counter and leaves the title, chips and
    /// share buttons hidden; grade NOT_WIN or an amount of zero or less shows nothing but still
    /// replaces the stored callback and NPC flag.
    /// </summary>
    public void Play(Define.GameRule.NEW_WINGRADE grade, bool bShare, Int64 winMoney, System.Action callbackClose = null)
    {
        isShowNpcCondition = (grade == Define.GameRule.NEW_WINGRADE.MEGA_JACKPOT) ? true : false;
        callbackFinish = callbackClose;

        if (grade == Define.GameRule.NEW_WINGRADE.NOT_WIN || winMoney <= 0)
        {
            return;
        }

        if (grade == Define.GameRule.NEW_WINGRADE.WIN)
        {
            PlayNormalWin(winMoney);
            state = WINTITLE_STATE.show;
            return;
        }

        switch (grade)
        {
            case Define.GameRule.NEW_WINGRADE.BIGWIN:
                titleImg.spriteName = "ingameeffect_text_bigwin";
                break;
            case Define.GameRule.NEW_WINGRADE.SUPER_BIGWIN:
                titleImg.spriteName = "ingameeffect_text_superbigwin";
                break;
            case Define.GameRule.NEW_WINGRADE.MEGA_WIN:
                titleImg.spriteName = "ingameeffect_text_megawin";
                break;
            case Define.GameRule.NEW_WINGRADE.SUPER_MEGAWIN:
                titleImg.spriteName = "ingameeffect_text_supermegawin";
                break;
            case Define.GameRule.NEW_WINGRADE.EPIC_WIN:
                titleImg.spriteName = "ingameeffect_text_epicwin";
                break;
            case Define.GameRule.NEW_WINGRADE.MINI_JACKPOT:
                titleImg.spriteName = "ingameeffect_text_minijackpot";
                break;
            case Define.GameRule.NEW_WINGRADE.MINOR_JACKPOT:
                titleImg.spriteName = "ingameeffect_text_minorjackpot";
                break;
            case Define.GameRule.NEW_WINGRADE.MAJOR_JACKPOT:
                titleImg.spriteName = "ingameeffect_text_majorjackpot";
                break;
            case Define.GameRule.NEW_WINGRADE.MEGA_JACKPOT:
                titleImg.spriteName = "ingameeffect_text_megajackpot";
                break;
            default:
                titleImg.spriteName = "ingameeffect_text_bigwin";
                break;
        }

        // Only bigger grades use the background for skipping; the plain counter uses the price
        // collider instead.
        bgCollider.FuncOnTouch = OnClickBg;

        // use btn
        if (bShare == true)
        {
            bShowShare = true;

            btnShare.gameObject.SetActive(true);
            btnOk.gameObject.SetActive(true);

            leftGolds.gameObject.SetActive(true);
            rightGolds.gameObject.SetActive(true);

            // Writes straight into the share fields that ClickShare later reads.
            GetShareStrings(grade, out shareGradeName, out shareTitle, out shareDesc, winMoney);
        }

        // The completion callback calls WinTitleStop only before the stop state, so the price
        // animation can move the state the same way a first tap does.
        priceCont.StartAni(winMoney, () => { if (state < WINTITLE_STATE.stop) WinTitleStop(); });

        uiWinTitle.SetActive(true);
        Render2Tex.SetActive(true);

        StartWinchipEffect(grade);

        state = WINTITLE_STATE.show;
    }

    /// <summary>
    /// Only EPIC_WIN, MAJOR_JACKPOT, MEGA_JACKPOT and SUPER_MEGAWIN get share text; any other grade
    /// returns with all three outputs empty.
    /// </summary>
    private void GetShareStrings(Define.GameRule.NEW_WINGRADE grade, out string shareGradeName, out string shareTitle, out string shareDesc, Int64 winMoney)
    {
        shareTitle = string.Empty;
        shareDesc = string.Empty;
        string strShareTitle = string.Empty;
        string strShareDesc = string.Empty;
        string userName = Main.Inst.gameManager.UserMgr.Get().name;

        switch (grade)
        {
            case Define.GameRule.NEW_WINGRADE.EPIC_WIN:
                shareGradeName = "epic_win";
                strShareTitle = "facebook:epicwin_Share_title";
                strShareDesc = "facebook:epicwin_Share_desc";

                // The user name is passed more than once so the localized template can place it
                // where it likes; string.Format ignores extra arguments the template does not use.
                shareDesc = string.Format(ISingleton<LanguageTable>.Inst.Get(strShareDesc)
                                         , userName
                                         , Define.UIRule.TransValueToString.ToPoint(winMoney) + " " + ISingleton<LanguageTable>.Inst.Get("common:chip")
                                         , userName
                                         );
                break;
            case Define.GameRule.NEW_WINGRADE.MAJOR_JACKPOT:
                shareGradeName = "major_jackpot";
                strShareTitle = "facebook:majorjackpot_Share_title";
                strShareDesc = "facebook:majorjackpot_Share_desc";

                shareDesc = string.Format(ISingleton<LanguageTable>.Inst.Get(strShareDesc)
                                         , userName
                                         , Define.UIRule.TransValueToString.ToPoint(winMoney) + " " + ISingleton<LanguageTable>.Inst.Get("common:chip")
                                         , userName, userName
                                         );
                break;
            case Define.GameRule.NEW_WINGRADE.MEGA_JACKPOT:
                shareGradeName = "mega_jackpot";
                strShareTitle = "facebook:megajackpot_Share_title";
                strShareDesc = "facebook:megajackpot_Share_desc";

                shareDesc = string.Format(ISingleton<LanguageTable>.Inst.Get(strShareDesc)
                                        , userName
                                        , Define.UIRule.TransValueToString.ToPoint(winMoney) + " " + ISingleton<LanguageTable>.Inst.Get("common:chip")
                                        , userName, userName
                                        );
                break;
            case Define.GameRule.NEW_WINGRADE.SUPER_MEGAWIN:
                shareGradeName = "super_mega_win";
                strShareTitle = "facebook:supermegawin_Share_title";
                strShareDesc = "facebook:supermegawin_Share_desc";

                shareDesc = string.Format(ISingleton<LanguageTable>.Inst.Get(strShareDesc)
                                         , userName
                                         , Define.UIRule.TransValueToString.ToPoint(winMoney) + " " + ISingleton<LanguageTable>.Inst.Get("common:chip")
                                         , userName
                                         );
                break;
            default:
                shareGradeName = string.Empty;
                return;
        }

        if (string.IsNullOrEmpty(shareGradeName) == true)
        {
            return;
        }

        shareTitle = ISingleton<LanguageTable>.Inst.Get(strShareTitle);
    }

    /// <summary>
    /// Maps the grade to a drop style and two counts for the chip loop; for example SUPER_MEGAWIN
    /// gives FALL_DOWN_CHIPGEM with 50 and 15, while BIGWIN gives POINT_DROP_CHIP with 30 and 0.
    /// All four jackpot grades share one setting.
    /// </summary>
    private void StartWinchipEffect(Define.GameRule.NEW_WINGRADE grade)
    {
        int makeCnt = 0;
        int continueCnt = 0;

        Define.UIRule.CHIP_DROPTYPE drop_type = Define.UIRule.CHIP_DROPTYPE.POINT_DROP_CHIP;
        switch (grade)
        {
            case Define.GameRule.NEW_WINGRADE.BIGWIN:
                drop_type = Define.UIRule.CHIP_DROPTYPE.POINT_DROP_CHIP;
                makeCnt = 30;
                break;
            case Define.GameRule.NEW_WINGRADE.SUPER_BIGWIN:
                drop_type = Define.UIRule.CHIP_DROPTYPE.POINT_DROP_CHIPGEM;
                makeCnt = 30;
                continueCnt = 10;
                break;
            case Define.GameRule.NEW_WINGRADE.MEGA_WIN:
                drop_type = Define.UIRule.CHIP_DROPTYPE.FALL_DOWN_CHIP;
                makeCnt = 50;
                break;
            case Define.GameRule.NEW_WINGRADE.SUPER_MEGAWIN:
                drop_type = Define.UIRule.CHIP_DROPTYPE.FALL_DOWN_CHIPGEM;
                makeCnt = 50;
                continueCnt = 15;
                break;
            case Define.GameRule.NEW_WINGRADE.EPIC_WIN:
                drop_type = Define.UIRule.CHIP_DROPTYPE.SIDE_DROP_CHIPGEM;
                makeCnt = 35;
                continueCnt = 15;
                break;
            case Define.GameRule.NEW_WINGRADE.MINI_JACKPOT:
            case Define.GameRule.NEW_WINGRADE.MINOR_JACKPOT:
            case Define.GameRule.NEW_WINGRADE.MAJOR_JACKPOT:
            case Define.GameRule.NEW_WINGRADE.MEGA_JACKPOT:
                drop_type = Define.UIRule.CHIP_DROPTYPE.FALL_DOWN_CHIPGEM;
                makeCnt = 50;
                continueCnt = 15;
                break;
            default:
                drop_type = Define.UIRule.CHIP_DROPTYPE.POINT_DROP_CHIP; // 기본이펙트
                break;
        }

        WinChipEffectController.Inst.Loop_Play(drop_type, makeCnt, continueCnt);
    }

    /// <summary>
    /// Called by name from iTween on each tween step. The cast drops the fraction, and the trailing
    /// 0 in the format keeps zero visible: 1234567.8 shows as "1,234,567" with the current
    /// culture's group separator, and 0 shows as "0".
    /// </summary>
    private void ChangeNormalValue(double newValue)
    {
        lbNormalWinMoney.text = ((Int64)newValue).ToString("###,###,###,##0");
    }

    /// <summary>
    /// Called by name from iTween when the one-second count ends, putting the plain counter in the
    /// same stop state a tap would.
    /// </summary>
    private void CompleteNormalValue()
    {
        state = WINTITLE_STATE.stop;

        if (Main.Inst.slotManager.IsFreeSpin() == false)
        {
            priceCollider.FuncOnTouch = null;
            priceCollider.GetCollider().enabled = false;
        }
    }

    /// <summary>
    /// Counts from 0 up to the won amount over one second as a double, so ChangeNormalValue
    /// receives fractional steps between the whole numbers.
    /// </summary>
    private void PlayNormalWin(Int64 money)
    {
        double fNum = 0;
        double tNum = money;

        Hashtable parmas = new Hashtable();
        parmas.Add("onupdate", "ChangeNormalValue");
        parmas.Add("from", fNum);
        parmas.Add("to", tNum);
        parmas.Add("oncomplete", "CompleteNormalValue");
        parmas.Add("time", 1);

        iTween.ValueTo(gameObject, parmas);

        // Sets the label to zero right away so the previous win's amount does not flash before the
        // first tween update.
        lbNormalWinMoney.text = "0";

        bgCollider.FuncOnTouch = null;
        // The plain counter is skipped by tapping the price area, not the background.
        priceCollider.FuncOnTouch = OnClickBg;

        normalPrice.gameObject.SetActive(true);
    }

    /// <summary>
    /// renderTexture is only found in Start, so a call made before Start is ignored rather than
    /// throwing.
    /// </summary>
    public void SetRenderTargetTexture(Texture target)
    {
        if (renderTexture != null)
        {
            renderTexture.mainTexture = target;
        }
    }

    enum WINTITLE_STATE
    {
        none,
        show,
        stop,
        finish,
    }
}
