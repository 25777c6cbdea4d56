/*
 * Enumerations for player profile fields, store event kinds and mode codes.
 */
namespace Define.InfoRule
{
    public enum SEX_TYPE
    {
        /// <summary>
        /// None is 3, not 0, so a default-initialised field reads as Male.
        /// </summary>
        Male,
        Female,
        Other,
        None,
        Undefined       // characterSex sent empty
    }

    public enum StoreEventType
    {
        /// <summary>
        /// Lower-case members, so ToString yields text such as "chipnticket" directly.
        /// </summary>
        chip,
        ticket,
        chipnticket,
        vippoint
    }

    /// <summary>
    /// Members are numbered from 0 in declaration order: NAME is 0 and INVENTORY is 28.
    /// </summary>
    public enum USERINFO_TYPE
    {
        NAME,
        CHIP,
        CHIP_FULL,
        TICKET,
        TICKET_FULL,
        PHOTO,
        LEVEL,
        EXP,
        EXP_BAR,
        VIP,
        VIP_FRAME,
        VIP_POINT,
        VIP_ICON,
        VIP_BUTTON,
        BTN_PROFILE,
        MESSAGE,
        LOCATION,
        AGE,
        SEX,
        LIKECOUNT,
        LIKEREMAINTIME,
        INVITECODE,
        SLOT_JOIN,
        SLOT_TITLE,
        SLOT_MINBET,
        ADDREMOVE_FRIEND,
        LOCATION_SEX_AGE,
        LANGUAGE,
        INVENTORY
    }

    // DB_Item.type / CharacterItem.type
    public enum ItemType
    {
        Time = 1,
        Gift = 6        // the gift item that pays chip_gift (GiftItemController treats type 6 apart)
    }

    public enum ZINNYLOG_MODECODE
    {
        mail_mode,
        luckybox_mode,
        careslot_mode,
        npccare_mode,
        freechip_mode,
        giftshop_mode,
        mission_mode,
        store_mode,
        daily_mode
    }
}
