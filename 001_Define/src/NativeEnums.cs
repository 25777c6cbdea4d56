/// <summary>
/// Enumerations shared by the native mobile plugins: purchase results, dialog answers, picker
/// modes, image sources, music playback settings, screen anchors and ad options. Most are numbered
/// from zero in declaration order, so reordering members changes their values. A few set their
/// numbers explicitly, sometimes in an order that differs from the listing.
/// </summary>
public enum GooglePurchaseState
{
    PURCHASED,
    CANCELED,
    REFUNDED
}

public enum IOSDateTimePickerMode
{
    /// <summary>
    /// Starts at 1, so Date is 2 and CountdownTimer is 4.
    /// </summary>
    Time = 1,
    Date,
    DateAndTime,
    CountdownTimer
}

public enum IOSDialogResult
{
    YES,
    NO,
    RATED,
    REMIND,
    DECLINED
}

public enum IOSGalleryLoadImageFormat
{
    PNG,
    JPEG
}

public enum ISD_PlistValueTypes
{
    String,
    Integer,
    Float,
    Boolean,
    Array,
    Dictionary
}

public enum ISN_Bool
{
    Yes,
    No
}

public enum ISN_ImageSource
{
    Library,
    Album,
    Camera
}

public enum ISN_InAppType
{
    Consumable,
    NonConsumable
}

public enum ISN_InterfaceIdiom
{
    Phone = 0,
    Pad = 1,
    /// <summary>
    /// Undefined is -1, which keeps it apart from the 0 and 1 of the real idioms.
    /// </summary>
    Undefined = -1
}

public enum ISN_SoomlaAction
{
    UPDATE_STATUS,
    UPDATE_STORY,
    UPLOAD_IMAGE,
    GET_CONTACTS,
    GET_FEED
}

public enum ISN_SoomlaEvent
{
    STARTED = 1,
    FINISHED,
    CANCELLED,
    FAILED
}

public enum InAppPurchaseState
{
    Purchased,
    Failed,
    Deferred,
    Restored
}

public enum MNDialogResult
{
    YES,
    NO,
    RATED,
    REMIND,
    DECLINED,
    CLOSED
}

public enum MP_MusicPlaybackState
{
    Stopped,
    Playing,
    Paused,
    MPMInterrupted,
    SeekingForward,
    SeekingBackward
}

public enum MP_MusicRepeatMode
{
    Default,
    None,
    One,
    All
}

public enum MP_MusicShuffleMode
{
    Default,
    Off,
    Songs,
    Albums
}

public enum ScreenPosition
{
    UpperLeft,
    UpperMiddle,
    UpperRight,
    Left,
    Middle,
    Right,
    LowerLeft,
    LowerMiddle,
    LowerRight
}

public enum UM_CollectionType
{
    /// <summary>
    /// Declared out of numeric order: FRIENDS is 0 and GLOBAL is 1.
    /// </summary>
    GLOBAL = 1,
    FRIENDS = 0
}

public enum UM_ConnectionState
{
    UNDEFINED,
    CONNECTING,
    CONNECTED,
    DISCONNECTED
}

public enum UM_IOSAdEngineOprions
{
    iAdAppNetwork,
    GoogleMobileAd
}

public enum UM_TimeSpan
{
    /// <summary>
    /// Listed in reverse: TODAY is 0, WEEK 1, ALL_TIME 2.
    /// </summary>
    ALL_TIME = 2,
    WEEK = 1,
    TODAY = 0
}

public enum UM_WP8AdEngineOprions
{
    GoogleMobileAd
}

public enum WP8DialogResult
{
    YES,
    NO,
    RATED,
    REMIND,
    DECLINED
}

public enum WP8PurchaseCodes
{
    SUCCSES,
    CANCELED,
    ERROR,
    PURCHASED
}

public enum WP8PurchaseProductType
{
    Consumable,
    Durable
}

public enum iAdGravity
{
    TOP,
    BOTTOM
}
