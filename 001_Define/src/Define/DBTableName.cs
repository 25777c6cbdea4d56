/*
 * Table name strings; each lookup matches the string value exactly, spelling included.
 */
namespace Define
{
    public static class DBTableName
    {
        public const string Achievement = "achivement";
        public const string Mission = "mission";
        public const string Slot = "slot";

        public const string UserLevel = "user_level";

        public const string Item = "item";
    }
}
