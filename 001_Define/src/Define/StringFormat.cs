/*
 * {0:000} pads to three digits: 7 gives "007", 1234 stays "1234".
 */
namespace Define
{
    public static class StringFormat
    {
        public const string CollectionImage = "item_{0:000}{1}";
    }
}
