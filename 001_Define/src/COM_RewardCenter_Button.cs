/*
 * Sets up a reward center banner button from the reward_center table row chosen by RewardCenterID.
 * On click it checks the ticket requirement before starting the matching screen. Init runs through
 * Main.WaitAttach. It fills the label, picks a banner sprite by id and shows a highlight band for
 * rows whose vip_is is 1.
 */
using UnityEngine;

public class COM_RewardCenter_Button : MonoBehaviour
{
    public int RewardCenterID = 0;

    void Start()
    {
        Main.WaitAttach(this, Init);
    }

    void Init()
    {
        bool b_Vip = false;
        DB_RewardCenter rewardDB = ISingleton<DBManager>.Inst.GetTable("reward_center").Mapping<DB_RewardCenter>(RewardCenterID);

        Define.InfoRule.UserInfo myInfo = Main.GetInstance().gameManager.UserMgr.Get();
        if (b_Vip)
        {
            int vipID = Util.DB_VipTier_Finder("reward_center", rewardDB.type);
            SetLock(true, "VIP " + vipID.ToString());
        }
        else
        {
            // In the unlocked state, LabelTicket shows the table's required ticket count.
            SetLock(false, rewardDB.req_ticket.ToString());
        }

        //Spriteを入れ替える。
        UISprite el_Spr = this.gameObject.GetComponent<UISprite>();
        UIButton el_Button = this.gameObject.GetComponent<UIButton>();

        // Ids 1 to 4 each get a banner sprite. For any other id, the sprite already set on the
        // object is kept. Either way, the result is copied to the button's normal sprite.
        if (RewardCenterID == 1)
            el_Spr.spriteName = "reward_banner_basic_01";
        else if (RewardCenterID == 2)
            el_Spr.spriteName = "reward_banner_basic_02";
        else if (RewardCenterID == 3)
            el_Spr.spriteName = "reward_banner_vip_01";
        else if (RewardCenterID == 4)
            el_Spr.spriteName = "reward_banner_vip_02";

        el_Button.normalSprite = el_Spr.spriteName;

        //発光帯の追加
        if (rewardDB.vip_is == 1)
        {
            this.gameObject.transform.FindChild("SprBand").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Exactly one of LabelLock and LabelTicket is shown, and msg is written to the visible one.
    /// Locking also disables the button.
    /// </summary>
    void SetLock(bool isLock, string msg)
    {
        Transform la_LabelLock = this.gameObject.transform.FindChild("LabelLock");
        Transform la_LabelTicket = this.gameObject.transform.FindChild("LabelTicket");
        UIButton la_Button = this.gameObject.GetComponent<UIButton>();

        if (isLock)
        {
            la_LabelLock.gameObject.SetActive(true);
            la_LabelTicket.gameObject.SetActive(false);
            la_Button.isEnabled = false;

            la_LabelLock.gameObject.GetComponent<UILabel>().text = msg;
        }
        else
        {
            la_LabelLock.gameObject.SetActive(false);
            la_LabelTicket.gameObject.SetActive(true);
            la_Button.isEnabled = true;

            la_LabelTicket.gameObject.GetComponent<UILabel>().text = msg;
        }
    }

    public void OnClick_Button()
    {
        // A req_ticket of 0 is also rejected, as is a balance below the cost. For example, a cost
        // of 5 with 3 tickets returns without doing anything.
        int ticket = ISingleton<DBManager>.Inst.GetTable("reward_center").Get<int>(RewardCenterID, "req_ticket");
        //チケットが足りない場合、不可能
        if (ticket == 0 || Main.Inst.gameManager.UserMgr.Get().ticket < ticket)
        {
            return;
        }

        // Ids 1 and 3 set the roulette table id inside a fade. Every other id opens a coming-soon
        // popup.
        if (RewardCenterID == 1)
        {
            Main.FadeCall(() =>
            {
                RouletteController.TableId = RewardCenterID;
            });
        }
        else if (RewardCenterID == 3)
        {
            Main.FadeCall(() =>
            {
                RouletteController.TableId = RewardCenterID;
            });
        }
        else
        {
            PopupComingSoonController.OPEN("TREASURE BOX");
        }
    }
}
