/*
 * The engine events the host forwards to NZLifecycleListener.Notify.
 */
namespace GalraLin.Internal {
  public enum NZLifecycleEvent {
    StartOfWorld,
    EndOfWorld,
    Enable,
    Disable,
    Update,
    Quit,
  }
}
