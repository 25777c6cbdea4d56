/*
 * HTTP requests for GalraLin: GET, or POST with a JSON body, with the given headers. The callback
 * gets (true, body) for a success status, otherwise (false, the error), on GalraLin's main-thread
 * queue.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using GalraLin.Common;

namespace GalraLin.Internal {
  internal static class NZWWW {
    internal enum NZHttpMethod {
      Get,
      Post,
    }

    internal static async void Request(string url, NZHttpMethod method, Dictionary<string, string> headers, Dictionary<string, object> body, Action<bool, string> callback) {
      bool success;
      string text;
      try {
        var request = new HttpRequestMessage(method == NZHttpMethod.Post ? HttpMethod.Post : HttpMethod.Get, url);
        if (headers != null)
          foreach (var header in headers)
            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
        if (body != null)
          request.Content = new StringContent(NZJson.ObjectToJson(body), Encoding.UTF8, "application/json");

        using (var response = await NZHttpRequest.client.SendAsync(request).ConfigureAwait(false)) {
          text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
          success = response.IsSuccessStatusCode;
          if (!success)
            text = (int)response.StatusCode + " " + text;
        }
      } catch (Exception e) {
        success = false;
        text = e.Message;
      }

      NZCore.instance.asyncManager.QueueOnMainThread(() => {
        if (callback != null)
          callback(success, text);
      });
    }
  }
}
