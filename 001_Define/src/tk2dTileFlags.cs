/// <summary>
/// Flip and rotation bit flags in the top byte, combinable with OR.
/// </summary>
[System.Flags]
public enum tk2dTileFlags
{
    None = 0,
    FlipX = 0x01000000,
    FlipY = 0x02000000,
    Rot90 = 0x04000000
}
