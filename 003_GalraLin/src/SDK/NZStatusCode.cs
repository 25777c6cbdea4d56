/*
 * Result codes the SDK calls check their arguments and state with, taken from NZResult.NZResultCode.
 */
namespace GalraLin.SDK
{
    internal static class NZStatusCode
    {
        public const int UnauthorizedAccess = NZResult.NZResultCode.NotAuthorized;
        public const int InvalidArguments = NZResult.NZResultCode.InvalidParameter;
        public const int InternalError = NZResult.NZResultCode.ClientException;
    }
}
