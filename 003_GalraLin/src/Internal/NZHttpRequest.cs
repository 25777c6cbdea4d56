/*
 * Blocking HTTP GET for the calls GalraLin makes off the main thread; null when the request fails.
 */
using System;
using System.Net.Http;
using GalraLin.Common;

namespace GalraLin.Internal {
  internal static class NZHttpRequest {
    internal static readonly HttpClient client = new HttpClient();

    internal static string GetResponse(string url) {
      try {
        using (var response = client.GetAsync(url).Result) {
          response.EnsureSuccessStatusCode();
          return response.Content.ReadAsStringAsync().Result;
        }
      } catch (Exception e) {
        NZDebug.Exception(e);
        return null;
      }
    }
  }
}
