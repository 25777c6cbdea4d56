/*
 * Holds process-wide static slots: a shared string and log sink delegates for output, debug,
 * warning, error and exceptions, each settable by any caller.
 */
using System;

namespace GalraLin.Internal
{
    public class NZPlatform
    {
        public static string SharedData { get; set; }

        public static Action<string> LogOutput { get; set; }
        public static Action<string> LogDebug { get; set; }
        public static Action<string> LogWarning { get; set; }
        public static Action<string> LogError { get; set; }
        public static Action<Exception> LogException { get; set; }
    }

} // namespace GalraLin.Internal
