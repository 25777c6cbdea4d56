/*
 * UI rule enumerations and the small value-to-text and colour helpers the popups, store and
 * in-game panels share.
 */
using UnityEngine;

namespace Define.UIRule
{
    public enum SELECT_TYPE
    {
        CONFIRM,
        CONFIRM_IMPORTANT,
        YES_NO,
        YES_NO_IMPORTANT,
        YES_NO_REVERSE
    }

    public enum STORE_TYPE
    {
        NONE = 0,       // default(STORE_TYPE): the store opens on its first tab
        CHIPS,
        TICKET
    }

    public enum POPUPSTOREVIP_TYPE
    {
        STORE,
        VIP
    }

    public enum INGAME_BUTTON_TYPE
    {
        BET,
        LINE
    }

    public enum SPINCONTROLLER_TYPE
    {
        NONE,
        BUTTON,
        STICK
    }

    public enum BOTTOM_WINDOW
    {
        READY,
        ROLLING,
        RESULT
    }

    public enum STORE_FLAG
    {
        NONE,
        BEST_VALUE,
        MOST_POPULAR
    }

    public enum LEVELUP_REWARD_TYPE
    {
        CHIP,
        TICKET
    }

    // ReelController.wildLineType: how far the 1x3 wild's centre starts off the middle row (0, -1, -2, +1, +2)
    public enum WILD3XMOVE_TYPE
    {
        NONE,
        MINUS_1,
        MINUS_2,
        PLUS_1,
        PLUS_2
    }

    public enum POPUPMISSIONACHIEVEMENT_TYPE
    {
        MISSION,
        ACHIEVEMENT
    }

    public enum CHIP_DROPTYPE
    {
        POINT_DROP_CHIP,
        POINT_DROP_CHIPGEM,
        FALL_DOWN_CHIP,
        FALL_DOWN_CHIPGEM,
        SIDE_DROP_CHIP,
        SIDE_DROP_CHIPGEM
    }

    public enum ENDSPIN_TYPE
    {
        SMOOTH,
        BOUNCE
    }

    public enum AUTOBUTTON_STATE
    {
        AUTO,
        SPIN,
        FREESPIN
    }

    public enum SELLITEM_TYPE
    {
    }

    public enum UI_MENUBUTTON
    {
        MENU,
        PAYOUT,
        OPTIONS
    }

    public static class TransValueToString
    {
        public static string ToMoney(long value)
        {
            return value.ToString("#,##0");
        }

        public static string ToMoney(string value)
        {
            long n;
            return long.TryParse(value, out n) ? ToMoney(n) : value;
        }

        public static string ToPoint(long value)
        {
            return value.ToString("#,##0");
        }

        public static string ToOrdinalNumber(int value)
        {
            string suffix = "th";
            if (value % 100 < 11 || value % 100 > 13)
            {
                switch (value % 10)
                {
                    case 1: suffix = "st"; break;
                    case 2: suffix = "nd"; break;
                    case 3: suffix = "rd"; break;
                }
            }
            return value.ToString() + suffix;
        }
    }

    public static class ColorUtil
    {
        public static readonly Color Gold       = new Color(255 / 255f, 215 / 255f, 0 / 255f);
        public static readonly Color Silver     = new Color(192 / 255f, 192 / 255f, 192 / 255f);
        public static readonly Color Bronze     = new Color(205 / 255f, 127 / 255f, 50 / 255f);
        // LobbyBannerController's page dots
        public static readonly Color PageDotOn  = new Color(244 / 255f, 182 / 255f, 14 / 255f);
        public static readonly Color PageDotOff = new Color(89 / 255f, 84 / 255f, 118 / 255f);

        // Sprite name of the VIP ring; tier 99 (VIP experience) wears the tier 5 ring, as in ProfileInfoAttacher
        public static string GetVipRingColor(int vipTier)
        {
            return string.Format("user_vipring_{0:00}", vipTier == Constant.VipExperience ? 5 : vipTier);
        }
    }
}
