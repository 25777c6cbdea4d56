/*
 * Result codes GalraLin's connections report for failures of their own, taken from
 * NZResult.NZResultCode.
 */
namespace GalraLin.SDK.Internal {
  public enum NZPlatformErrorCode {
    NetworkError = NZResult.NZResultCode.NetworkFailure,
    Timeout = NZResult.NZResultCode.ServerTimeout,
    GameServerNotEnabled = NZResult.NZResultCode.NotInitialized,
  }
}
