/*
 * Holds plain data records with public fields and no logic beyond constructors that copy their
 * arguments. UserProfile gathers a player's full profile, including the last played table, owned
 * costume items, the inventory dictionary and recent gifts. SimpleUserInfo is the shorter summary.
 * SlotInfo and SlotBannerInfo describe lobby entries with a band label and an event bonus, and
 * SlotBannerInfoPage groups banners into a fixed-length array. LobbyAllSlot is a catalog entry holding
 * unlock limits, bet and line settings and its lobby banner.
 */
using System.Collections.Generic;

namespace Define.InfoRule
{
    public class Inventory
    {
        public int itemId;      // 인벤토리 id
        public int itemCnt;     // 인벤토리 수량
    }

    public class SimpleUserInfo
    {
        public int idx;                 // 캐릭터 인덱스
        public string characterId;      // 유저 캐릭터 id
        public string inviteCode;       // 초대코드
        public string name;             // 캐릭터 이름
        public string photo;            // 프로필 이미지 URL
        public int level;               // 레벨
        public int vip;                 // 일반 VIP 레벨
        public int vipExperienceLevel;  // 경험치(Exp) VIP 레벨
        public int viewEffectId;        // 연출 아이디
    }
    
    public class UserProfile
    {
        public string characterId;      // 유저 캐릭터 id
        public string name;             // 캐릭터 이름
        public string message;          // 캐릭터 한마디
        public string photo;            // 프로필 이미지 URL
        public long chip;               // 칩 개수
        public int ticket;              // 티켓 개수
        /// <summary>
        /// Defaults to Other, so a profile that never gets a value still has a defined sex type.
        /// </summary>
        public SEX_TYPE sexType = SEX_TYPE.Other;       // 성별
        public int level;               // 레벨
        public int exp;                 // 경험치
        public float expAmount;         // 다음 레벨까지 남은 경험치
        public int vip;                 // 일반 vip 레벨
        public int vipExperienceLevel;  // 경험치 vip 레벨
        public int point;               // 보유 포인트 (RND 함에서 획득한 개수)
        public string location;         // 시구군(국가)
        public int age;                 // 나이
        public int likeCount;           // 좋아요 횟수
        public long remainLikeAgainTime;// 좋아요 다시 가능한 시간
        public bool isFriend;           // 보유친구 여부
        public bool inTheRequest;       // 친구신청 상태 여부
        public string inviteCode;       // 초대코드

        public long characterActivityTime;  // 최근 활동시간으로 캐릭터 상태 표기
        /// <summary>
        /// No initializer, so this stays null until it is assigned.
        /// </summary>
        public SlotTableInfo lastPlayTableInfo;
        /// <summary>
        /// Array fields such as this one and recentGift start null, unlike inventory, so readers
        /// must null-check them.
        /// </summary>
        public CharacterItem[] characterItem;   // 보유의상, 악세사리, 탑승물 정보
        /// <summary>
        /// Starts as an empty dictionary, so a new profile never has a null inventory, though
        /// assignment can replace it.
        /// </summary>
        public Dictionary<int, int> inventory = new Dictionary<int, int>();  // 인벤토리 정보
        public RecentGift[] recentGift; // 최근에 보낸 선물 리스트
    }

    // 페이스북 비밀번호 설정시 사용
    public class FacebookUserInfo
    {
        public string facebookID;
        public string name;
        public string picture;
        public bool is_silhouette;
    }

    public class CharacterItem
    {
        public int id;      // 번호
        public int type;    // 1=아바타(의상), 2=악세사리, 3=탑승물
        public long expire; // 사용 만료일(-1 영구)
    }

    public class RecentGift
    {
        public int itemId;
        public string characterId;
        public string characterName;
        public string characterThumb;
    }

    public class SlotTableInfo
    {
        public int slotId;              // 슬롯 아이디
        public string tableId;          // 게임방 아이디
        public string tableType;        // 게임방 타입 - VIP, Normal
    }

    /// <summary>
    /// The enum types come from ICOM_Cell and are distinct from SlotBannerInfo's nested enums of
    /// the same names, so moving values between the two needs an explicit cast.
    /// </summary>
    public class SlotInfo
    {
        public int id;
        public string image;
        public ICOM_Cell.BandType bandType;
        public ICOM_Cell.EventType eventType;
        public int eventAmount;

        /// <summary>
        /// The image parameter comes last here but second in SlotBannerInfo's constructor, so check
        /// the argument order when switching between them.
        /// </summary>
        public SlotInfo(int id, ICOM_Cell.BandType bandType, ICOM_Cell.EventType eventType, int eventAmount, string image)
        {
            this.id = id;
            this.bandType = bandType;
            this.eventType = eventType;
            this.eventAmount = eventAmount;
            this.image = image;
        }
    }

    public class GiftHistoryInfo
    {
        public int id;
        public string name;
        public string photo;
        public int itemId;
        public string charId;
    }

    public class SlotBannerInfo
    {
        public enum BannerSize
        {
            Big,
            Small,
        }

        public enum BandType
        {
            /// <summary>
            /// The explicit zero makes a default-initialized value _normal. The later members count
            /// up by one, so _freespin is 5.
            /// </summary>
            _normal = 0,
            _event,
            _hot,
            _new,
            _today,
            _freespin,
        }

        public enum EventType
        {
            /// <summary>
            /// The zero value none is what a default-initialized field holds. The others follow as
            /// 1 to 3, so exp is 3.
            /// </summary>
            none = 0,
            bet,
            win,
            exp,
        }

        public int slotId;
        public string image;
        public BannerSize bannerSize;
        public BandType bandType;
        public EventType eventType;
        public int eventAmount;
        public long endEventTS;

        /// <summary>
        /// Stores every argument as given and does no range or null checks.
        /// </summary>
        public SlotBannerInfo(int slotId, string image, BannerSize bannerSize, BandType bandType, EventType eventType, int eventAmount = 0, long endEventTS = 0)
        {
            this.slotId = slotId;
            this.image = image;
            this.bannerSize = bannerSize;
            this.bandType = bandType;
            this.eventType = eventType;
            this.eventAmount = eventAmount;
            this.endEventTS = endEventTS;
        }
    }

    public class SlotBannerInfoPage
    {
        public SlotBannerInfo[] bannerInfo;

        /// <summary>
        /// Allocates n empty entries that stay null until filled. With n = 0 the array is empty,
        /// and a negative n throws OverflowException.
        /// </summary>
        public SlotBannerInfoPage(int n)
        {
            this.bannerInfo = new SlotBannerInfo[n];
        }
    }

    /// <summary>
    /// Has no constructor, so every field keeps its default until assigned. Pairs such as isVip and
    /// limitVip are separate fields, and the code does not keep them consistent.
    /// </summary>
    public class LobbyAllSlot
    {
        public int id;
        public string name;
        public int eventType;
        public int limitLevel;
        public bool isVip;
        public int limitVip;
        public int minBet;
        public bool isTodayEvent;
        public int lineType;
        public int maxLine;
        public int symbolGroup;
        public bool isWild;
        public bool isScatter;
        public int socialMaxScore;
        public int socialRewardChip;
        public int socialRewardChipPerScore;
        public string payoutId;
        public int themeId;
        public string image;
        public string image_2x2;
        public int orderby;
        public int jackpot;
        public int allSlotDisplay;
        public string bannerSize;
        public int isBanner;
        public string bannerBand;
        public string bannerEventPeriodType;
        public long bannerEventStart;
        public long bannerEventEnd;
        public string bannerEventType;
        public int bannerEventAmount;
    }
} //end of namespace
