/*
 * Localisation key strings in section:name form, such as "button:yes", grouped by section into
 * constant-only structs.
 */
namespace Define.Locale.Id
{
    public struct Button
    {
        public const string Yes = "button:yes";
        public const string No = "button:no";
        public const string Confirm = "button:confirm";

        public const string MyInventory = "button:my_inventory";
    }

    public struct Common
    {
        public const string Chip = "common:chip";
        public const string Ticket = "common:ticket";
    }
}
