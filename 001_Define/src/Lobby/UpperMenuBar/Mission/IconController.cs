/*
 * Shows one of three mission icons for the type and parameters given to Init: a flag sprite, a VIP
 * emblem texture, or an achievement sprite with stars. Start looks up the child objects and
 * applies SetType once, so Init must run before Start for its values to appear.
 */
using UnityEngine;

namespace Lobby.UpperMenuBar.Mission
{
    public class IconController : MonoBehaviour
    {
        private const string prefixFlag = "popup_mission_flag_";
        private const string prefixBigVIP = "common_emblem_vip";
        private const string achievementFormat = "achievement_img_{0:00}";

        [SerializeField] private StarController starController;
        private UISprite[] icons;
        private UITexture vipIcon;

        private MissionItem.ItemType type;
        private int param1;
        private int param2;
		

        private void Start()
        {
            // Slot 1 stays null because the VIP icon is a UITexture held separately and toggled in
            // that slot's place.
            icons = new UISprite[3];
            icons[0] = transform.Find("General").GetComponent<UISprite>();
            icons[1] = null;
            icons[2] = transform.Find("Achievement").GetComponent<UISprite>();
            vipIcon = transform.Find("VIP").GetComponent<UITexture>();
            SetType(type);
        }

        public void Init(MissionItem.ItemType _type, int _param1, int _param2)
        {
            type = _type;
            param1 = _param1;
            param2 = _param2;
        }

        private void SetType(MissionItem.ItemType type)
        {
            // Maps Daily, Weekly, Event and None to slot 0, VIP (4) to slot 1 and Achievement (5)
            // to slot 2; e.g. Weekly gives 2 - 3 = -1, which is clamped to 0.
            int index = Mathf.Clamp((int)(type - 3), 0, 2);

            for (int i = 0; i < icons.Length; i++)
            {
                if (i == 1)
                {// vip
                    vipIcon.gameObject.SetActive(i == index);
                }
                else if (icons[i] != null)
                {
                    icons[i].gameObject.SetActive(i == index);
                }
            }

            if (1 <= (int)type && (int)type <= 3) // Daily Weekly Event
            {
                // E.g. Weekly gives "popup_mission_flag_weekly".
                icons[index].spriteName = prefixFlag + System.Enum.GetName(typeof(MissionItem.ItemType), type).ToLower();
            }
            else if (type == MissionItem.ItemType.VIP)
            {
                string iconName = prefixBigVIP + param1.ToString();

                vipIcon.mainTexture = AssetBundleManager.getAsset<Texture2D>(
                    "AssetBundles/Game_Common/Texture/Vip/" + iconName, iconName, "Game_Common");
            }
            else if (type == MissionItem.ItemType.Achievement)// achievement
            {
                // param1 is printed with two digits, e.g. 7 gives "achievement_img_07"; param2 is
                // the star count passed to the star controller.
                icons[index].spriteName = string.Format(achievementFormat, param1);

                if (param1 == 17 && param2 == 1)
                    param2 = 5;

                starController.Init(param2);
            }
        }

        public void SetGrade(int value)
        {
            starController.Grade = value;
        }
    }
}
