/*
 * Builds outgoing JSON packets: each request draws a random transaction number when it is
 * constructed and serializes as [scheme, content] for V1 or [scheme, {"txNo": n}, content] for V2.
 */
using System;
using System.Collections.Generic;
using Valrinor.Base;

namespace Valrinor.SDK.Internal
{
    internal class NZRawRequest {
        private static readonly Random random = new Random();
        private static readonly object syncLock = new object();

        public string scheme { get; set; }
        public int txNo { get; set; }
        public Dictionary<string, object> content { get; set; }

        public NZRawRequest() {
            // System.Random is not thread-safe, so the shared instance is read under a lock; Next
            // returns 0 to int.MaxValue - 1.
            lock (syncLock) {
                txNo = random.Next();
            }
        }

        public string BuildForProtocolV1() {
            var pkt = new List<object>();
            pkt.Add(scheme);
            pkt.Add(content);
            return NZJson.ObjectToJson(pkt);
        }

        public string BuildForProtocolV2() {
            var pkt = new List<object>();
            pkt.Add(scheme);
            pkt.Add(new Dictionary<string, object> { { "txNo", txNo } });
            // A null content is sent as {} so the packet always has three items.
            pkt.Add(content != null ? content : new Dictionary<string, object>());
            return NZJson.ObjectToJson(pkt);
        }
    }
}
