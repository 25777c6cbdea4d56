// Stand-in for plug-ins whose namespaces the game imports but whose members it never uses (Prime31, Photon, EasyTouch,
// HighlightingSystem, Boomlagoon.JSON, Unity UI): one empty public type each, since an empty namespace is not kept in an assembly.
namespace Prime31 { public static class Prime31Namespace { } }
namespace ExitGames.Client.Photon { public static class PhotonNamespace { } }
namespace HedgehogTeam.EasyTouch { public static class EasyTouchNamespace { } }
namespace HighlightingSystem { public static class HighlightingSystemNamespace { } }
namespace Boomlagoon.JSON { public static class BoomlagoonJsonNamespace { } }
namespace UnityEngine.UI { public static class UnityUINamespace { } }
