using System;
using System.Collections.Generic;
using GalraLin;
using GalraLin.Common;
using GalraLin.SDK;
using GalraLin.Internal;

namespace GalraLin.SDK
{
    public sealed class NZApplication
    {
        private static bool initialized
        {
            get; set;
        } = false;

        public static string sdkVersion
        {
            get
            {
                return NZUnity.sdkVersion;
            }
        }

        /// <summary>
        /// Configuration of server environments.
        /// Overridable by SetConfiguration method.
        /// </summary>
        public static NZConfiguration configuration
        {
            get
            {
                return NZCore.instance.configuration;
            }
        }

        /// <summary>
        /// Start communication with the server.
        /// Should be called when client platform is ready to connect.
        /// </summary>
        [ResponseId("isAuthorized")]
        public static void Start(Action<NZResult, Boolean> callback)
        {
            var core = NZCore.instance;
            core.Start((NZResult result, Boolean isAuthorized) =>
            {
                if (result.isSuccess && NZInfodesk.currentInfodesk.notices.Count > 0)
                {
                    callback(result, isAuthorized);
                }
                else
                    callback(result, isAuthorized);
            });
        }

        /// <summary>
        /// This function should be called after client platform getting foreground.
        /// </summary>
        /// <param name="callback"></param>
        public static void Resume(Action<NZResult> callback)
        {
            NZCore.instance.Resume(callback);
        }

        /// <summary>
        /// This function should be called after client platform getting background.
        /// </summary>
        public static void Pause()
        {
            NZCore.instance.CloseSession(false);
        }

        /// <summary>
        /// A desktop player has no runtime permissions: each one is granted.
        /// </summary>
        [ResponseId("granted")]
        public static bool RequestPermission(string permission)
        {
            return true;
        }

        /// <summary>
        /// Cutomize server environment configurations.
        /// </summary>
        /// <param name="configuration"></param>
        public static void SetConfiguration(Dictionary<String, Object> configuration)
        {
            NZDebug.Verbose("SetConfiguration");
            NZDebug.Verbose(NZJson.ObjectToJson(configuration));
            NZCore.instance.configuration.Override(configuration);
        }
    }
}
