/*
 * Game-rule enumerations for slot play: events, game and slot states, symbols, wilds and win
 * grades. Most members are numbered implicitly in declaration order, so inserting or reordering a
 * member changes every later value wherever these are stored or compared as integers.
 */
namespace Define.GameRule
{
    public enum EVENT_TYPE
    {
        NONE = 0,
        THREE_MATCH,
        SYMBOL,
        SOCIAL,
        FREESPINS,
        FREESPIN = THREE_MATCH,     // the slot table's event_type 1: scatter free spins (TileController, PopupPayout)
        CHOICE = 5
    }

    public enum GAME_STATE
    {
        LOGIN,
        LOBBY,
        MAINGAME
    }

    public enum NEW_WINGRADE
    {
	    NONE,
        WIN,
        BIGWIN,
        SUPER_BIGWIN,
        MEGA_WIN,
        SUPER_MEGAWIN,
        EPIC_WIN,
        MINI_JACKPOT,
        MINOR_JACKPOT,
        MAJOR_JACKPOT,
        MEGA_JACKPOT,
        NOT_WIN = NONE,
        NICE = BIGWIN,              // from here on a win stops auto spin and has its own title
        BONUSHEROES = MEGA_JACKPOT  // the highest grade the score table may give (a result over 10 is no grade)
    }

    public enum OTHEREFFECT_TYPE
    {
        /// <summary>
        /// These values are set explicitly, so they stay fixed if members are reordered.
        /// </summary>
        THREEMATCH_EVENT = 90,
        SOCIAL_EVENT = 91,
        LEVEL_UP = 99
    }

    public enum SLOTEVENT_TYPE
    {
        NONE,
        EXP,
        WIN,
        BET,
        FREESPIN
    }

    public enum SLOTTABLE_TYPE
    {
        PUBLIC = 0,
        INVITE_ONLY = 1,
        FRIEND_ONLY = 2
    }

    public enum SLOT_STATE
    {
        READY,
        ROLLING,
        EVENT,
        MISSION_ACHIEVEMENT
    }

    // DB_Slot.line_type
    public enum LINE_TYPE
    {
        BASIC = 1               // 9 LINE
    }

    public enum SLOT_TYPE
    {
        NONE = 0,
        SYMBOL_THREEMATCH,
        SLOT777,
    }

    public enum SYMBOL_TYPE
    {
        /// <summary>
        /// Numbering starts at 1, so SCATTER is 2 and FREESPIN is 8, and a zeroed field matches no
        /// member.
        /// </summary>
        NORMAL = 1,
        SCATTER,
        WILD,
        SOCIAL,
        BONUS,
        WILD1X3,
        DIAMOND,
        FREESPIN
    }

    public enum WILD_TYPE
    {
        NONE = 0,
        ONEbyONE,
        ONEbyTHREE_NONEMOVE,
        ONEbyTHREE_MOVE
    }

    public enum WIN_GRADE
    {
        NONE,
        NORMAL,
        CANDLE,
        WIN,
        BIGWIN,
        JACKPOT,
        G3 = WIN                // grade 3
    }

    public enum WIN_TYPE
    {
        SYMBOL_WIN,
        EVENT_WIN,
        JACKPOT_WIN
    }
}
