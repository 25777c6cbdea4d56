/*
 * Names the wire formats; NZRawResult stores which one built it.
 */
using Valrinor.Base;


namespace Valrinor.SDK.Internal
{
    internal sealed class ProtocolVersion
    {
        public static readonly string V1 = "V1";
        public static readonly string V2 = "V2";
        public static readonly string Compact = "compact";
    }
}
