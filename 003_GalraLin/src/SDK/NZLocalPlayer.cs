/*
 * Represents the signed-in player and stores custom properties on the server. SaveCustomProperty
 * checks its arguments, wraps the single pair in a dictionary and hands off to
 * SaveCustomProperties. That method checks its own arguments, sends one request through NZCore
 * and, on success, merges the sent entries into the cached currentPlayer. The optional callback
 * then receives the result.
 */
using System;
using System.Collections.Generic;
using GalraLin.Common;
using GalraLin.Internal;

namespace GalraLin.SDK
{
    /// <summary>
    /// 发送的player数据
    /// </summary>
    [Serializable]
    public sealed class NZLocalPlayer : NZPlayer
    {
        /// <summary>
        /// 当前NZLocalPlayer
        /// </summary>
        [ResponseId("player")]
        public static NZLocalPlayer currentPlayer
        {
            get { return NZCore.instance.localPlayer; }
        }
        public NZLocalPlayer():base()
        {
        }
        
        public NZLocalPlayer(Dictionary<string, object> dic):base(dic)
        {
        }

        /// <summary>
        /// SaveCustomProperty
        /// </summary>
        public void SaveCustomProperty(string key, string value, Action<NZResult> callback)
        {
            // Checks run in order: authorization, then key, then value, and empty strings are
            // rejected as well as null. A true return from AssertCallback stops the method before
            // any request is built.
            if (NZCore.instance.AssertCallback(NZCore.instance.isAuthorized, new NZResult(NZStatusCode.UnauthorizedAccess), callback)) return;

            if (NZCore.instance.AssertCallback(!string.IsNullOrEmpty(key), new NZResult(NZStatusCode.InvalidArguments, "key is invalid"), callback)) return;

            if (NZCore.instance.AssertCallback(!string.IsNullOrEmpty(value), new NZResult(NZStatusCode.InvalidArguments, "value is invalid"), callback)) return;


            // Delegating means authorization is checked a second time in SaveCustomProperties.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            dic.Add(key, value);
            SaveCustomProperties(dic, callback);
        }

        /// <summary>
        /// SaveCustomProperties
        /// </summary>
        public void SaveCustomProperties(Dictionary<string, object> customProperties, Action<NZResult> callback)
        {
            if (NZCore.instance.AssertCallback(NZCore.instance.isAuthorized, new NZResult(NZStatusCode.UnauthorizedAccess), callback)) return;

            // Only null is rejected; an empty dictionary passes and is still sent.
            if (NZCore.instance.AssertCallback(customProperties != null, new NZResult(NZStatusCode.InvalidArguments, "customProperties is invalid"), callback)) return;

            NZSessionRequest request = NZSessionRequest.SaveCustomPropertiesRequest(NZCore.instance.authData, customProperties);
            NZCore.instance.SendRequest(request, (result, content) =>
            {
                try
                {
                    if (result.isSuccess)
                    {
                        // Copies the cached properties into a new dictionary, then lets each sent
                        // key overwrite; for example, cached {a:1, b:2} with sent {b:3, c:4} gives
                        // {a:1, b:3, c:4}.
                        Dictionary<string, object> customPropertiesToSave = null;
                        if (NZLocalPlayer.currentPlayer.customProperty != null)
                            customPropertiesToSave = new Dictionary<string, object>(NZLocalPlayer.currentPlayer.customProperty);
                        else
                            customPropertiesToSave = new Dictionary<string, object>();

                        foreach (var pair in customProperties)
                        {
                            if (customPropertiesToSave.ContainsKey(pair.Key))
                                customPropertiesToSave.Remove(pair.Key);

                            customPropertiesToSave.Add(pair.Key, pair.Value);
                        }

                        // The merged copy replaces the dictionary on currentPlayer, not on this
                        // instance. The cache changes only when the server reports success.
                        NZLocalPlayer.currentPlayer.customProperty = customPropertiesToSave;

                        NZDebug.Debug("NZLocalPlayer::SaveCustomProperties result : " + result.ToString());
                    }
                    else
                        NZDebug.Error("NZLocalPlayer::SaveCustomProperties result : " + result.ToString());
                }
                catch (Exception e)
                {
                    // An exception during the merge or logging turns the result into InternalError
                    // with the exception text, and the callback still fires.
                    NZDebug.Exception(e);
                    result = new NZResult(NZStatusCode.InternalError, e.ToString());
                }

                if (callback != null)
                    callback(result);
            });
        }
    }
}
