/*
 * Shows the free chip reward window for the user's VIP tier, with a preview of the next tier. Load
 * reads the vip value and fills the current tier's bonus and cooldown from the vip_tier table. It
 * then either fills in the next tier or shows a max-tier text, and hands the back button to
 * CloseCallback. Start plays the reward sound and runs CloseCallback after 60 seconds, while Close
 * and OnClick_Collect hide the window and release the back button.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public class LobbyFreeChipController : ILobbyWindowController
{
    public UILabel LabelEarnChip;
    public UILabel LabelExplainChip;

    public UISprite SprCurTier;
    public UILabel LabelCurExplain;

    public UISprite SprNextTier;
    public UILabel LabelNextExplain;

    public UILabel LabelNextTier;
    public UILabel LabelMaxTier;

    public UIButton btnCollect;
    public COM_TweenScaleReplay tweenScaleReplay;

    void Start()
    {
        GameBehaviour.Trigger("OnPlayAudio", AUDIO_TYPE.GET_FREECHIP);
        Util.DelayAction(this, 60f, CloseCallback);
    }

    public override void Load()
    {
        int vip = Main.GetInstance().gameManager.UserMgr.Get().vip;
        DB_VipTier vipTable = ISingleton<DBManager>.Inst.GetTable("vip_tier").Mapping<DB_VipTier>(DBTools.VipTier2ID(vip));

        // The #,## pattern groups digits, so 50000 becomes 50,000; a bonus of 0 formats as an
        // empty string.
        LabelEarnChip.text = vipTable.freechip_bonus.ToString("#,##");
        LabelExplainChip.text = string.Format(ISingleton<LanguageTable>.Inst.Get("freechip:nexttime", null), vipTable.freechip_cooltime);

        // Tier 99 has its own emblem; every other tier uses the numbered sprite name.
        if (vip == 99)
        {
            SprCurTier.spriteName = "common_emblem_vip_experience";
        }
        else
        {
            SprCurTier.spriteName = string.Format("common_emblem_vip{0}", vip);
        }
        LabelCurExplain.text = string.Format(ISingleton<LanguageTable>.Inst.Get("freechip:string002", null), Define.UIRule.TransValueToString.ToMoney(vipTable.freechip_bonus), vipTable.freechip_cooltime);

        // The next-tier preview appears only when vip_tier has a row whose id is one above the
        // current tier's id.
        if (ISingleton<DBManager>.Inst.GetTable("vip_tier").ContainKey(DBTools.VipTier2ID(vip) + 1, "id"))
        {

            DB_VipTier nextVipTable = ISingleton<DBManager>.Inst.GetTable("vip_tier").Mapping<DB_VipTier>(vip + 2);


            SprNextTier.spriteName = string.Format("common_emblem_vip{0}", vip + 1);
            LabelNextExplain.text = string.Format(ISingleton<LanguageTable>.Inst.Get("freechip:string102", null), Define.UIRule.TransValueToString.ToMoney(nextVipTable.freechip_bonus), nextVipTable.freechip_cooltime);

            LabelMaxTier.gameObject.SetActive(false);
        }
        else
        {
            SprNextTier.gameObject.SetActive(false);
            LabelNextExplain.gameObject.SetActive(false);
            LabelNextTier.gameObject.SetActive(false);

            LabelMaxTier.gameObject.SetActive(true);

            // In the max branch only tiers 99 and 10 get a text; any other tier keeps whatever
            // text the label already had.
            if (vip == 99)
            {
                LabelMaxTier.text = ISingleton<LanguageTable>.Inst.Get("freechip:vipexperience", null);
            }
            else if (vip == 10)
            {
                LabelMaxTier.text = ISingleton<LanguageTable>.Inst.Get("freechip:maxviplevel", null);
            }
        }

        BackButtonController.Inst.Register(this, this.CloseCallback, true);
    }

    public override void Close()
    {
        gameObject.SetActive(false);
        BackButtonController.Inst.Unregister(this);
    }

    private void CloseCallback()
    {
        // Both the 60 s timer and Back play the reverse scale tween instead of hiding the window
        // directly.
        tweenScaleReplay.PlayTween_R();
    }

    public void OnClick_Collect()
    {
        gameObject.SetActive(false);
        BackButtonController.Inst.Unregister(this);
    }

    public void OnClick_Exit()
    {
        LobbyWindowController.CLOSE();
    }
}
