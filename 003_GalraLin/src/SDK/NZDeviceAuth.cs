/*
 * Gets a device access token over HTTP. It posts app, SDK, OS, market and device details, with app
 * id and app secret headers, to the configured open API. On success it reads "accessToken" from
 * the JSON response and calls back with (true, device id, token). A failed request calls back with
 * (false, null, null). NZAuth.Login turns the success values into a device account.
 */
using System;
using System.Collections.Generic;
using GalraLin.Common;
using GalraLin.Internal;
using GalraLin.SDK;

namespace GalraLin.SDK
{
    public sealed class NZDeviceAuth
    {
        public static void Login(Action<bool, string, string> callback)
        {
            DeviceLoginViaHTTP(callback);
        }

        private static void DeviceLoginViaHTTP(Action<bool, string, string> callback)
        {
            NZDebug.Verbose("DeviceLoginViaHTTP : " + NZSystemInternal.instance.deviceId);

            // The endpoint is appended to openApiUrl, so that setting must not end with a slash.
            string uri = NZCore.instance.configuration.openApiUrl + "/createValrinorDevice3Token";

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers["appId"] = NZCore.instance.configuration.appId;
            headers["appSecret"] = NZCore.instance.configuration.appSecret;

            Dictionary<string, object> body = new Dictionary<string, object>();
            body.Add("appVer", NZCore.instance.configuration.appVersion);
            body.Add("sdkVer", NZUnity.sdkVersion);
            body.Add("os", NZSystemInternal.instance.os);
            body.Add("market", NZCore.instance.configuration.market);
            body.Add("deviceId", NZSystemInternal.instance.deviceId);
            body.Add("serialNo", NZSystemInternal.instance.serialNo);

            NZDebug.Verbose(NZJson.ObjectToJson(body));

            // The callback runs when NZWWW completes the request. res reports success, and text
            // holds the body or the error.
            NZWWW.Request(uri, NZWWW.NZHttpMethod.Post, headers, body, (bool res, string text) =>
            {
                if (res)
                {
                    NZDebug.Debug("NZDeviceAuth::DeviceLoginViaHTTP Success.");
                    var result = NZJson.JsonToObject<Dictionary<string, object>>(text);

                    // The response must be a JSON object with a string "accessToken" entry. A
                    // missing key or a non-string value throws here, and the caller's callback is
                    // then not reached.
                    var accessToken = (string)result["accessToken"];

                    if (callback != null)
                        callback(true, NZSystemInternal.instance.deviceId, accessToken);
                }
                else
                {
                    // Failure passes nulls, and NZAuth.Login then reports its own "Device login
                    // fail" result.
                    NZDebug.Error("NZDeviceAuth::DeviceLoginViaHTTP Fail. error : " + text);
                    if (callback != null)
                        callback(false, null, null);
                }
            });
        }
    }
}
