/*
 * Fills a reward popup from a reward type and amount. FreeSpin shows a slot banner with the spin
 * count and the free-spin icon, while every other type shows the plain reward object with an
 * optional icon. The label text comes from the language key "reward_popup:" plus the type name,
 * with the amount formatted by ToMoney.
 */
using UnityEngine;
using Define;

using GameCommon;

public class RewardPopupData : SimplePopupData
{
    [SerializeField]
    protected GameObject rewardObject;    
    [SerializeField]
    protected UITexture rewardImage;
    [SerializeField]
    protected UILabel rewardLabel;

    [SerializeField]
    protected GameObject bannerObject;
    [SerializeField]
    protected UILabel freeSpinCount;
    [SerializeField]
    protected LobbyMainAllSlotBannerController slotBannerController;
    
    /// <summary>
    /// additionalData is read only for FreeSpin, as the slot id; spriteName is read only for other
    /// types, and a null or empty one leaves the current texture unchanged.
    /// </summary>
    public virtual void Init(Define.Common.RewardType type, long amount, int additionalData = 0, string spriteName = null)
    {
        if (type == Define.Common.RewardType.FreeSpin)
        {
            bannerObject.SetActive(true);
            freeSpinCount.text = amount.ToString();
            slotBannerController.Load(ISingleton<LobbyAllSlotManager>.Inst.Get(additionalData), true);
            rewardObject.SetActive(false);
            rewardImage.mainTexture = Resources.Load<Texture2D>("Textures/MissionIcon/ingame_popup_mission_reward_freespin");            
            rewardImage.MakePixelPerfect();
        }
        else
        {
            bannerObject.SetActive(false);
            rewardObject.SetActive(true);
            if (!string.IsNullOrEmpty(spriteName))
            {
                rewardImage.mainTexture = Resources.Load<Texture2D>("Textures/MissionIcon/" + spriteName);            
                rewardImage.MakePixelPerfect();
            }
        }
        
        string point = Define.UIRule.TransValueToString.ToMoney(amount);

        // For Chip with 1500 the key is "reward_popup:Chip", and ToMoney(1500) fills its
        // placeholder.
        rewardLabel.text = string.Format(ISingleton<LanguageTable>.Inst.Get("reward_popup:" + type.ToString()), point); 
        
    }
    
    /// <summary>
    /// Returns the icon texture name for each reward type and an empty string for any other; Init
    /// in this class takes the name as spriteName rather than calling this.
    /// </summary>
    protected virtual string GetIcon(Define.Common.RewardType type)
    {
        switch (type)
        {
            case Define.Common.RewardType.Chip:
                return "ingame_popup_mission_reward_chip";
            case Define.Common.RewardType.Ticket:
                return "ingame_popup_mission_reward_ticket";
            case Define.Common.RewardType.Exp :
                return "ingame_popup_mission_reward_exp";
            case Define.Common.RewardType.FreeSpin:
                return "ingame_popup_mission_reward_freespin";
            case Define.Common.RewardType.Item:
                return "luckyItem_img";
            default :
                return string.Empty;
        }
    }
}
