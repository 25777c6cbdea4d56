/// <summary>
/// Lobby window kinds, numbered 0 to 3 in declaration order.
/// </summary>
public enum LOBBY_WINDOW
{
    FreeChip,
    Friends,
    DailySpin,
    LuckySlot
}
