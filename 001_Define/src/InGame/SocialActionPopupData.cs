/*
 * Fills in the social reward popup. The first label gets the won amount, already formatted as
 * money by the caller, inserted into a localized template. The other two labels get fixed
 * localized texts. The reward image is loaded from Resources and resized to its pixel size.
 */
using UnityEngine;
using Define;

namespace InGame
{
    class SocialActionPopupData : SimplePopupData
    {
        public UITexture rewardImage;

        public void Init(string won)
        {
            UILabel label = transform.Find("Content/Labels/Label").GetComponent<UILabel>();
            label.text = string.Format(ISingleton<LanguageTable>.Inst.Get("social:chip"), won);

            UILabel congratulationLabel = transform.Find("Content/Labels/Congratulation").GetComponent<UILabel>();
            congratulationLabel.text = ISingleton<LanguageTable>.Inst.Get("social:complete_social");
            
            UILabel descLabel = transform.Find("Content/Labels/DescLabel").GetComponent<UILabel>();
            descLabel.text = ISingleton<LanguageTable>.Inst.Get("social:reward");

            rewardImage.mainTexture = Resources.Load<Texture2D>("Textures/MissionIcon/ingame_popup_mission_reward_chip");
            rewardImage.MakePixelPerfect();
        }
    }
}
